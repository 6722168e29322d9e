/*
 * Defines what every visual theme supplies: one-time asset loading, then card, background, wand
 * and button sprites.
 */
using UnityEngine;

public abstract class BaseTheme {
	public abstract void LoadThemeResources();
	public abstract Sprite GetCardSprite(Card card);
	public abstract Sprite GetBackgroundSprite();
	public abstract Sprite GetMagicWand();
	public abstract Sprite GetButtonIcon(ThemeButtonType buttonType);
}
