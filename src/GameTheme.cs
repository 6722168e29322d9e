/*
 * Applies the active ThemeManager theme to the scene: the background sprite, the button icons, and
 * the check marks in the theme selection panel. Start and every successful OnThemeSelected refresh
 * the checks and then the sprites. After a theme change it also sends the UpdateCards message to
 * LevelController.level so the cards are redrawn. The theme's resources must already be loaded
 * when Start runs, because the button icon lookups depend on them.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameTheme : MonoBehaviour {
    // Image elements
    [Header ("Theme Elements")]
	public GameObject backgroundObject;
	public Image optionsImage;
	public Image themeImage;
	public Image playImage;
	public Image hintImage;
	public Image undoImage;
	public Image magicImage;
	public Image addMagicMarkImage;
	public Image topMagicImage;
    public Image pauseImage;

    // Theme Panel
	[Header ("Theme Panel")]
	public Image[] coverChecks;
	public Sprite uncheckedSprite;
	public Sprite checkedSprite;

    void Start() {
		UpdateChecks();
		SetupThemeResources();
    }

    // Calls when choose theme
    public void OnThemeSelected(int index) {
        // ChangeTheme returns false when this index is already active, so choosing the current
        // theme again does nothing.
        bool success = ThemeManager.Instance.ChangeTheme(index);
        if(success) {
			UpdateChecks();
			SetupThemeResources();
			// SendMessage calls the method by name, so the receiver needs a method named
			// UpdateCards.
			LevelController.level.SendMessage("UpdateCards");
        }
    }

	// Update current theme's resource
	private void SetupThemeResources() {
		// The background object must carry a SpriteRenderer.
		backgroundObject.GetComponent<SpriteRenderer>().sprite = ThemeManager.Instance.GetBackground();

		Sprite optionsSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Options);
		// A null icon leaves the image's existing sprite in place. The same applies to every
		// button below.
		if(optionsSprite != null) {
			optionsImage.sprite = optionsSprite;
		}

		Sprite themeSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Theme);
		if(themeSprite != null) {
			themeImage.sprite = themeSprite;
		}

		Sprite playSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Play);
		if(playSprite != null) {
			playImage.sprite = playSprite;
		}

		Sprite hintSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Hint);
		if(hintSprite != null) {
			hintImage.sprite = hintSprite;
		}

		Sprite undoSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Undo);
		if(undoSprite != null) {
			undoImage.sprite = undoSprite;
		}

		Sprite pauseSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.Pause);
		if(pauseSprite != null) {
			pauseImage.sprite = pauseSprite;
		}

		Sprite magicAddSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.AddMark);
		if(magicAddSprite != null) {
			addMagicMarkImage.sprite = magicAddSprite;
		}

		Sprite magicSprite = ThemeManager.Instance.GetButtonSprite(ThemeButtonType.MagicWand);
		if(magicSprite != null) {
			// The wand icon is shown on two images.
			magicImage.sprite = magicSprite;
			topMagicImage.sprite = magicSprite;
		}
	}

    // Update check marks in theme panel
    private void UpdateChecks() {
        for (int i = 0; i < coverChecks.Length; i ++) {
            // Each position in coverChecks corresponds to the theme index with the same number.
            // Exactly one mark is checked when ThemeIndex is within the array, and none otherwise.
            if (ThemeManager.Instance.ThemeIndex == i) {
                coverChecks[i].sprite = checkedSprite;
            } else {
                coverChecks[i].sprite = uncheckedSprite;
            }
        }
    }
}
