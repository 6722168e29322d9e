/*
 * A lazily created singleton that holds the active theme and its index, and forwards every sprite
 * request to that theme. It starts at index 1, but that theme's assets are loaded only when
 * LoadThemeResource is called. ChangeTheme builds a new theme and loads it immediately.
 */
using UnityEngine;

public class ThemeManager {
	private static ThemeManager instance = null;

	private BaseTheme currentTheme;
	private int themeIndex;
	public int ThemeIndex {
		get {
			return themeIndex;
		}
	}

	public static ThemeManager Instance {
		get {
			if (instance == null) {
				instance = new ThemeManager();
			}

			return instance;
		}
	}

	private ThemeManager() {
		themeIndex = 1;
		currentTheme = new DefaultTheme(GetThemeName(themeIndex));
	}

	public void LoadThemeResource() {
		currentTheme.LoadThemeResources();
	}

	public Sprite GetCardSprite(Card card) {
		return currentTheme.GetCardSprite(card);
	}

	public Sprite GetBackground() {
		return currentTheme.GetBackgroundSprite();
	}

	public Sprite GetButtonSprite(ThemeButtonType buttonType) {
		return currentTheme.GetButtonIcon(buttonType);
	}

	public bool ChangeTheme(int index) {
		// Asking for the active index returns false and reloads nothing.
		if (index != themeIndex) {
			themeIndex = index;

			currentTheme = new DefaultTheme(GetThemeName(index));
			Instance.LoadThemeResource();

			return true;
		} else {
			return false;
		}
	}

	private string GetThemeName(int index) {
		// Every index other than 1, such as 0 or 5, maps to "Default".
		if (index == 1) {
			return "Halloween";
		} else {
			return "Default";
		}
	}
}
