/*
 * Loads one theme's sprites from the Resources folder "Themes/<name>" and hands them out by card
 * or by button type. LoadThemeResources must run before any getter is used. GetCardSprite returns
 * the shared card back for face-down cards. For face-up cards it picks from the sliced "cards"
 * sheet using ThemeJobWorker.GetCardIndex. Assets that are missing come back as null, which
 * GameTheme treats as "keep the current sprite".
 */
using UnityEngine;
using System.Collections.Generic;

public class DefaultTheme : BaseTheme {
    private List<Sprite> cardThemeItems = new List<Sprite>();
    private List<List<Sprite>> tileFrames = new List<List<Sprite>>();
    private Sprite[] cardfaces;
    private Sprite cardback;
    private Sprite background;

    private string themeName;

    private Dictionary<ThemeButtonType, Sprite> buttonIcons;

    // Constructor
    public DefaultTheme(string name) {
        this.themeName = name;
        buttonIcons = new Dictionary<ThemeButtonType, Sprite>();
    }

    // Load all resources for this Theme
    public override void LoadThemeResources() {
        string resDir = "Themes/" + themeName; 

        cardfaces = Resources.LoadAll<Sprite>(resDir + "/cards");
        cardback = Resources.Load<Sprite>(resDir + "/cardback");
        background = Resources.Load<Sprite>(resDir + "/background");

        // Tries button types 0 through 7. A type with a file name gets a dictionary entry even
        // when the asset is missing, because Resources.Load then returns null.
        for(int i = 0; i < 8; i ++) {
            ThemeButtonType type = (ThemeButtonType) i;
            string name = GetButtonSpriteName(type);
            if(name != null) {
                buttonIcons[type] = Resources.Load<Sprite>(resDir + "/" + name);
            }
        }
    }

    // Get theme's card sprite
    public override Sprite GetCardSprite(Card card) {
        // Every face-down card shares the single back sprite.
        if (card.revealed == false) {
            return cardback;
        }

        return GetCardFace(card);
    }

    // Get theme's background sprite
    public override Sprite GetBackgroundSprite() {
        return background;
    }

    public override Sprite GetMagicWand() {
        // This theme has no wand sprite, so callers get null.
        return null;
    }

    public override Sprite GetButtonIcon(ThemeButtonType buttonType) {
        // The dictionary indexer throws KeyNotFoundException for a type that was never stored.
        // That happens before LoadThemeResources runs, or for a type with no file name.
        return buttonIcons[buttonType];
    }

    // Get card face sprite
    private Sprite GetCardFace(Card card) {
        int index = ThemeJobWorker.GetCardIndex(card);
        // An index beyond the loaded faces yields null instead of throwing.
        return index < cardfaces.Length ? cardfaces [index] : null;
    }

    /// <summary>
    /// Maps a button type to its asset file name. Any type not listed gives null and gets no icon.
    /// </summary>
    private string GetButtonSpriteName(ThemeButtonType buttonType) {
        string result = null;
        switch(buttonType) {
            case(ThemeButtonType.Options):
            result = "icon_options";
            break;
            case(ThemeButtonType.Theme):
            result = "icon_theme";
            break;
            case(ThemeButtonType.Play):
            result = "icon_play";
            break;
            case(ThemeButtonType.Hint):
            result = "icon_hint";
            break;
            case(ThemeButtonType.Undo):
            result = "icon_undo";
            break;
            case(ThemeButtonType.AddMark):
            result = "icon_add";
            break;
            case(ThemeButtonType.Pause):
            result = "icon_pause";
            break;
            case(ThemeButtonType.MagicWand):
            result = "icon_magic";
            break;
        }

        return result;
    }
}
