/*
 * The example's stand-in for the game's main scene file: it builds the table, the bars and every
 * panel out of the game's own components, sets their inspector fields and wires each button to the
 * handler it stands for, as the scene would. World objects are placed in world units (the camera
 * shows 10.8 x 19.2); the canvas works in screen pixels from the screen's centre.
 */
using System.Linq;
using IxriTra;
using UnityEngine;
using UnityEngine.UI;
using static Parts;

/// <summary>
/// Builds the main scene in one pass: Build makes the world objects and the controller first, then
/// the canvas, then hands the shared LevelController, canvas and theme to the private Build
/// helpers, which wire each panel into their fields.
/// </summary>
public static class MainScene
{
    /// <summary>
    /// The helper calls at the end need lc, theme, magicNum and the video button, so they must come
    /// after those objects are created.
    /// </summary>
    public static void Build()
    {
        GameObject camera = Node("Main Camera", null, typeof(Camera));
        camera.tag = "MainCamera";
        // Sitting 10 units back on z puts the sprites at z 0 in front of the camera, which looks
        // along +z.
        camera.transform.position = new Vector3(0, 0, -10);
        // An orthographic size is half the visible height, so 9.6 gives a view 19.2 world units
        // tall; the top bar at y 8.9 therefore sits 0.7 below the top edge.
        camera.GetComponent<Camera>().orthographicSize = 9.6f;

        // The table: background, the piles' slots, the arrow under the bottom bar, the gift bubble.
        SpriteRenderer background = World("Background", null, 0, 0, null, -100);
        // With sortingOrder -100 the background is the lowest sprite in this scene, so every other
        // world sprite draws over it.
        Add<AspectFillScreen>(background.gameObject);
        // Four slots in one row, at x = -4.56 + 1.54 i: -4.56, -3.02, -1.48 and 0.06.
        for (int i = 0; i < 4; i++)
        {
            // The 1.54 step leaves a 0.10 gap between cards 1.44 wide; order -1 keeps the slots
            // under anything drawn at 0 or above.
            World("FoundationSlot" + i, null, -4.56f + 1.54f * i, 6.91f, "slot_foundation", -1);
        }
        // The x of 4.56 mirrors the first foundation slot across the centre, on the same row at y
        // 6.91.
        SpriteRenderer reuseSlot = World("ReuseSlot", null, 4.56f, 6.91f, "slot_reuse", -1);
        // The renderer starts with the same sprite as enabledSprite, and both sprites are handed
        // to ReuseSlot.
        ReuseSlot reuse = Add<ReuseSlot>(reuseSlot.gameObject);
        reuse.enabledSprite = Art("slot_reuse");
        reuse.disabledSprite = Art("slot_reuse_disabled");
        // At y -10.26 the arrow lies 0.66 below the view's bottom edge at -9.6; order 10 puts it
        // over the table's sprites at lower orders.
        SpriteRenderer arrowUp = World("ArrowUp", null, 0, -10.26f, "arrow_up", 10);
        // Order -50 puts the bar over the background (-100) but under the slots (-1).
        SpriteRenderer topBar = World("TopBar", null, 0, 8.9f, "top_bar", -50);
        Add<FillWidth>(topBar.gameObject);
        // Because it is a child of the top bar, the local x -4.6 gives a world position of (-4.6,
        // 8.9) while the bar is unscaled; order -40 draws it over the bar.
        SpriteRenderer bubble = World("GiftBubble", topBar.transform, -4.6f, 0, "gift_bubble", -40);
        Add<AnimBubble>(bubble.gameObject);
        // The size is set on the result of GetComponent with no null check, so the bubble must
        // hold a BoxCollider2D once Drag has been added; 1 x 1 is in the bubble's local units.
        Add<Drag>(bubble.gameObject).GetComponent<BoxCollider2D>().size = new Vector2(1, 1);
        // The light sits at the bubble's centre, at order -39, just above it. A colour alpha of 0
        // makes it fully transparent at first, and PrintScreen skips sprites at alpha 0.01 or
        // less.
        World("Light", bubble.transform, 0, 0, "gift_light", -39).color = new Color(1, 1, 1, 0);

        // One object carries both LevelController and CachableInterstitialAD, so either can reach
        // the other through GetComponent on the same object.
        GameObject level = Node("Level", null, typeof(LevelController), typeof(CachableInterstitialAD));
        // The tag lets other code find this object by tag, for example with
        // FindWithTag("GameController").
        level.tag = "GameController";
        LevelController lc = level.GetComponent<LevelController>();
        // A root object of its own; nothing built here keeps a reference to it.
        Node("ThemeJobWorker", null, typeof(ThemeJobWorker));

        GameObject sounds = Node("Sounds", null);
        // The first six sources are tagged with their own names and not stored on lc, so their tag
        // is their only handle here; each clip is the one named like the object.
        Audio("AudioError", sounds.transform, "AudioError");
        Audio("AudioShuffle", sounds.transform, "AudioShuffle");
        Audio("AudioMove", sounds.transform, "AudioMove");
        Audio("AudioUndo", sounds.transform, "AudioUndo");
        Audio("AudioVictory", sounds.transform, "AudioVictory");
        // Only the background music loops.
        Audio("AudioBg", sounds.transform, "AudioBg").loop = true;
        // From here on the sources are untagged and handed to the controller through its fields
        // instead.
        lc.scoreAudio = Audio("AudioScore", sounds.transform);
        // Range(1, 10) yields 1 to 10, so the array holds ten clips, score1 to score10, and index
        // 0 is score1.
        lc.scoreAudioClips = Enumerable.Range(1, 10).Select(i => AudioClip.Named("score" + i)).ToArray();
        lc.collectAudio = Audio("AudioCollect", sounds.transform);
        lc.crownEarnedAudio = Audio("AudioCrown", sounds.transform);
        lc.popAudio = Audio("AudioPop", sounds.transform);
        lc.closeAudio = Audio("AudioClose", sounds.transform);
        lc.switchAudio = Audio("AudioSwitch", sounds.transform);
        lc.dingAudio = Audio("AudioDing", sounds.transform);
        lc.dateSelAudio = Audio("AudioDateSelect", sounds.transform);
        lc.hintAudio = Audio("AudioHint", sounds.transform);
        lc.stockclickAudio = Audio("AudioStockClick", sounds.transform);

        // Each particle system gets a ParticleSystemRenderer on the same object, which it needs in
        // order to draw; both systems are root objects.
        lc.boomParticleSystem = Node("BoomParticles", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
        lc.autoParticleSystem = Node("AutoParticles", null, typeof(ParticleSystem), typeof(ParticleSystemRenderer)).GetComponent<ParticleSystem>();
        // The controller gets the slot's GameObject, not its ReuseSlot component.
        lc.reuseSlot = reuseSlot.gameObject;
        lc.arrowUp = arrowUp.gameObject;

        // Prefabs.
        GameObject card = MakePrefab(Node("Card", null, typeof(CardView)));
        // Node adds only CardView, so this lookup expects CardView to bring a SpriteRenderer; 1.44
        // x 2.18 is a card's size in world units.
        card.GetComponent<SpriteRenderer>().size = new Vector2(1.44f, 2.18f);
        lc.cardPrefab = card;
        // The card prefab's size is set after MakePrefab returns, on the returned object, so the
        // change goes into the prefab itself.
        GameObject highlight = MakePrefab(Node("Highlight", null, typeof(SpriteRenderer), typeof(Highlight)));
        highlight.GetComponent<SpriteRenderer>().sprite = Art("highlight");
        // At 1.6 x 2.48 the highlight exceeds a card by 0.16 x 0.30, a margin of 0.08 on each side
        // and 0.15 at the top and bottom when centred on a card.
        highlight.GetComponent<SpriteRenderer>().size = new Vector2(1.6f, 2.48f);
        lc.highlightPrefab = highlight;
        GameObject wand = Node("MagicWand", null);
        World("WandSprite", wand.transform, 0, 0, "magic_wand", 120);
        lc.magicWandPrefab = MakePrefab(wand);
        GameObject scoreEffect = MakePrefab(Node("ScoreEffect", null, typeof(Text)));
        // The score-effect prefab goes to a ScoreEffectShow on its own root object, not to lc.
        Add<ScoreEffectShow>(Node("ScoreEffects", null)).scoreEffectPrefab = scoreEffect;
        // The impression prefab is an empty object with no components added here.
        lc.menuADImpressiomPrefab = MakePrefab(Node("MenuADImpression", null));

        // The canvas, in screen pixels.
        Transform canvas = Node("Canvas", null, typeof(RectTransform)).transform;
        // Canvas children use localPosition as pixel offsets from this centre. Integer division
        // rounds odd sizes down, so a width of 1081 gives x 540.
        canvas.position = new Vector3(Screen.width / 2, Screen.height / 2);
        GameTheme theme = Add<GameTheme>(canvas.gameObject);
        // The theme gets the background's GameObject, the same one AspectFillScreen was added to.
        theme.backgroundObject = background.gameObject;

        // At +890 pixels from the centre the top row sits 70 pixels below the top edge of a
        // 1920-pixel-high screen.
        Transform top = Ui("TopBar", canvas, 0, 890).transform;
        lc.scoreText = Value("ScoreText", top, -380, 0);
        lc.timeText = Value("TimeText", top, -100, 0);
        // The top magic button's image is kept both on the button and on the theme, so the theme
        // can change its sprite.
        Button topMagic = Button("TopMagicButton", top, 300, 0, lc.OnTopMagicButtonClick, null, "icon_magic");
        theme.topMagicImage = topMagic.image;
        theme.pauseImage = Button("PauseButton", top, 460, 0, lc.OnTopPauseButtonClick, null, "icon_pause").image;

        // The CanvasGroup's alpha multiplies into every child's alpha, as Program's Alpha computes
        // when printing.
        GameObject modePanel = Ui("GameModePanel", canvas, -415, -760, typeof(CanvasGroup));
        lc.gameModePanel = modePanel;
        lc.gameModeText = Value("GameModeText", modePanel.transform, 0, 0);

        // The magic button lives on the canvas itself, not in the bottom bar.
        Button magicButton = Button("MagicButton", canvas, 441, -700, lc.OnMagicUseClick, null, "icon_magic");
        Add<CanvasGroup>(magicButton.gameObject);
        ((RectTransform)magicButton.transform).sizeDelta = new Vector2(160, 160);
        // Besides the CanvasGroup, its size of 160 x 160 differs from the default 100 x 100, so
        // PrintUi reports it.
        lc.magicbutton = magicButton.gameObject;
        theme.magicImage = magicButton.image;
        // An offset of (60, 60) inside a 160-pixel button, whose half size is 80, puts the mark's
        // centre near the upper-right corner.
        theme.addMagicMarkImage = Picture("AddMark", magicButton.transform, 60, 60, "icon_add");
        Text magicNum = Value("MagicNumText", magicButton.transform, 0, -60);

        Button videoButton = Hidden(Button("FloatingVideoButton", canvas, -415, -560, lc.OnFloatingVideoButtonClick, null, "icon_video"));
        ((RectTransform)videoButton.transform).sizeDelta = new Vector2(160, 160);
        lc.floatingVideoButton = videoButton.gameObject;
        // No sprite is given, so it uses the default "button" sprite, with a localized
        // "auto_collect" label child.
        Button autoCollect = Hidden(Button("AutoCollectButton", canvas, 0, -560, lc.OnAutoCollectButtonClick, "auto_collect"));
        ((RectTransform)autoCollect.transform).sizeDelta = new Vector2(400, 120);
        lc.autoCollectButton = autoCollect.gameObject;

        // FillWidthUI is added next to the bar's Image. The five buttons below are spaced 200
        // pixels apart, from -400 to 400.
        GameObject bottomBar = Ui("BottomBar", canvas, 0, -876, typeof(Image), typeof(FillWidthUI));
        ((RectTransform)bottomBar.transform).sizeDelta = new Vector2(1080, 186);
        lc.bottomBar = bottomBar;
        theme.optionsImage = Button("OptionsButton", bottomBar.transform, -400, 0, lc.OnOptionsClick, null, "icon_options").image;
        theme.themeImage = Button("ThemeButton", bottomBar.transform, -200, 0, lc.OnThemeClick, null, "icon_theme").image;
        theme.playImage = Button("PlayButton", bottomBar.transform, 0, 0, lc.OnPlayMenuClick, null, "icon_play").image;
        theme.hintImage = Button("HintButton", bottomBar.transform, 200, 0, lc.OnHintClick, null, "icon_hint").image;
        theme.undoImage = Button("UndoButton", bottomBar.transform, 400, 0, lc.OnUndoClick, null, "icon_undo").image;

        // An empty container at (0, 300); the controller gets it and, separately, the title
        // prefab.
        lc.titlePanel = Ui("TitlePanel", canvas, 0, 300);
        // A null parent makes Title a root object, so MakePrefab turns it into a template rather
        // than a canvas child.
        GameObject title = Ui("Title", null, 0, 0, typeof(CanvasGroup));
        Value("TitleText", title.transform, 0, 0);
        lc.titlePrefab = MakePrefab(title);

        GameObject mask = Hidden(Ui("MaskPanel", canvas, 0, 0, typeof(Image), typeof(CanvasGroup)));
        // Black at 0.6 alpha darkens what lies under the mask while it is active.
        mask.GetComponent<Image>().color = new Color(0, 0, 0, 0.6f);
        lc.maskPanel = mask;

        // Each helper stores its root panel on lc. Most of those panels start hidden, so they are
        // shown later by code that activates them.
        BuildOptions(canvas, lc);
        BuildPlayMenu(canvas, lc);
        BuildThemes(canvas, lc, theme);
        // magicNum and the video button are passed in because they were made by Build, not inside
        // BuildMagic.
        BuildMagic(canvas, lc, magicNum, videoButton.gameObject);
        BuildDialogs(canvas, lc);
        BuildGameOver(canvas, lc, level);
        BuildAds(canvas, lc);
        // The how-to-play panel is only made as a prefab and given to lc; no instance stays on the
        // canvas.
        lc.howToPlayPrefab = HowToPlayPrefab();
    }

    /// <summary>
    /// Every prefab in this class goes through here, and callers keep the returned object rather
    /// than the one passed in.
    /// </summary>
    private static GameObject MakePrefab(GameObject go)
    {
        return Engine.MakePrefab(go);
    }

    private static void BuildOptions(Transform canvas, LevelController lc)
    {
        GameObject panel = Hidden(Ui("OptionsPanel", canvas, 0, 0));
        GameOptionsDialog options = Add<GameOptionsDialog>(panel);
        Transform dialog = Ui("DialogImage", panel.transform, 0, 0, typeof(Image)).transform;
        Label("Title", dialog, 0, 500, "options");
        options.switchOn = Art("switch_on");
        options.switchOff = Art("switch_off");
        // The switch rows run 100 pixels apart, from y 350 down to -50; Switch adds each row's
        // label and check image.
        options.draw3Button = Switch("Draw3Switch", dialog, 350, "draw_three");
        options.soundButton = Switch("SoundSwitch", dialog, 250, "sound");
        options.musicButton = Switch("MusicSwitch", dialog, 150, "music");
        options.hintButton = Switch("AutoHintSwitch", dialog, 50, "auto_hint");
        options.scoreAnimButton = Switch("ScoreAnimationSwitch", dialog, -50, "score_animation");
        Button("HowToPlayButton", dialog, 0, -170, options.OnHowToPlayClick, "how_to_play");
        // The share button gets no listener here; it is only stored on the dialog.
        options.shareButton = Button("ShareButton", dialog, 0, -270, null, "share");
        Button("GetMagicButton", dialog, 0, -370, lc.OnOptionsGetMagicClick, "get_magic");
        Button("CloseButton", dialog, 380, 500, lc.HideOptions, "close");
        lc.optionsPanel = panel;
    }

    private static void BuildPlayMenu(Transform canvas, LevelController lc)
    {
        GameObject panel = Hidden(Ui("PlayMenuPanel", canvas, 0, 0, typeof(Image)));
        NewGameMenu menu = Add<NewGameMenu>(panel);
        // The dialog sits 294 pixels below the panel's centre. Its six menu buttons run 100 pixels
        // apart, from 300 to -200, with Share under them at -300.
        Transform dialog = Ui("MenuDialog", panel.transform, 0, -294, typeof(Image)).transform;
        Button("NewButton", dialog, 0, 300, lc.OnMenuNewClick, "menu_new_deal");
        Button("RandomButton", dialog, 0, 200, lc.OnMenuRandomClick, "menu_random_deal");
        Button("VegasButton", dialog, 0, 100, lc.OnMenuVegasClick, "menu_vegas");
        Button("ReplayButton", dialog, 0, 0, lc.OnMenuReplayClick, "menu_replay");
        Button("QuickButton", dialog, 0, -100, lc.OnMenuQuickClick, "menu_quick");
        Button("DailyButton", dialog, 0, -200, lc.OnMenuDailyClick, "menu_daily");
        menu.shareButton = Button("ShareButton", dialog, 0, -300, lc.OnMenuShareClick, "share").gameObject;
        Button("CloseButton", dialog, 380, 380, lc.HidePlayMenu, "close");
        menu.menuDialog = dialog.gameObject;
        menu.loadingIcon = Picture("LoadingIcon", panel.transform, 0, -643, "loading_icon").gameObject;
        menu.cornerADImage = Picture("CornerADImage", panel.transform, 380, -560, "ad_corner").gameObject;

        GameObject ad = Ui("MenuAD", panel.transform, 0, -643);
        MenuAD menuAD = Add<MenuAD>(ad);
        menuAD.title = Value("Title", ad.transform, 0, 40);
        menuAD.socialContext = Value("SocialContext", ad.transform, 0, 0);
        menuAD.iconImage = Picture("Icon", ad.transform, -380, 0, null);
        menuAD.actionButton = Button("ActionButton", ad.transform, 380, 0, null, null, "ad_action");
        menuAD.cornerADImage = Picture("CornerAD", ad.transform, 480, 60, "ad_corner").gameObject;
        // The red dot starts inactive inside a container that is itself active.
        menuAD.redDotImage = Hidden(Picture("RedDot", ad.transform, 500, 80, "red_dot").gameObject);
        menu.menuAD = ad;
        lc.menuADActionButton = menuAD.actionButton;
        lc.playMenuPanel = panel;
    }

    private static void BuildThemes(Transform canvas, LevelController lc, GameTheme theme)
    {
        GameObject panel = Hidden(Ui("ThemePanel", canvas, 0, 0));
        Transform dialog = Ui("ThemeDialog", panel.transform, 0, 0, typeof(Image)).transform;
        Label("Title", dialog, 0, 400, "themes");
        theme.uncheckedSprite = Art("theme_unchecked");
        theme.checkedSprite = Art("theme_checked");
        theme.coverChecks = new Image[2];
        // Exactly two cover names, matching the size of coverChecks and the loop's bound of 2.
        string[] names = { "theme_default", "theme_halloween" };
        for (int i = 0; i < 2; i++)
        {
            // The lambda captures this fresh copy. Capturing i, the one variable a for loop
            // shares, would make both buttons pass 2, the value i holds after the loop.
            int index = i;
            // The covers sit at x -220 and 220, and their sprites are theme_cover0 and
            // theme_cover1.
            Button cover = Button("Theme" + i + "Button", dialog, -220 + 440 * i, 0, () => theme.OnThemeSelected(index), names[i], "theme_cover" + i);
            // Each check sits at (120, -160) from its cover's centre and starts with the unchecked
            // sprite.
            theme.coverChecks[i] = Picture("Check", cover.transform, 120, -160, "theme_unchecked");
        }
        Button("CloseButton", dialog, 380, 400, lc.HideThemePanel, "close");
        lc.themePanel = panel;
    }

    private static void BuildMagic(Transform canvas, LevelController lc, Text magicNum, GameObject videoButton)
    {
        // The Magic component sits on a plain child of the canvas with no RectTransform, and it is
        // handed the canvas object itself.
        GameObject holder = Node("Magic", canvas);
        Magic magic = Add<Magic>(holder);
        magic.canvas = canvas.gameObject;
        magic.magicNumText = magicNum;
        magic.videoButton = videoButton;

        GameObject panel = Hidden(Ui("MagicStorePanel", canvas, 0, 0));
        Transform dialog = Ui("MagicStoreDialog", panel.transform, 0, 0, typeof(Image)).transform;
        Label("Title", dialog, 0, 450, "magic_store");
        // The sign-in button and its disabled twin share (0, 250), with the twin hidden; the video
        // pair at (0, 50) is built the same way.
        magic.getButton = Button("SignInButton", dialog, 0, 250, magic.SignIn, "sign_in").gameObject;
        magic.unavailableButton = Hidden(Button("SignedInButton", dialog, 0, 250, null, "sign_in", "button_disabled").gameObject);
        magic.adButton = Button("VideoButton", dialog, 0, 50, magic.LookAdVideo, "watch_video").gameObject;
        magic.unavailableAdButton = Hidden(Button("VideoUnavailableButton", dialog, 0, 50, null, "watch_video", "button_disabled").gameObject);
        GameObject videoInfo = Ui("VideoIconAndText", dialog, 0, -30);
        Picture("VideoIcon", videoInfo.transform, -200, 0, "icon_video");
        magic.canLookAdTimeText = Value("CanLookAdTimeText", videoInfo.transform, 0, 0);
        magic.videoAdIconAndTextPanel = videoInfo;
        magic.videoLoadingImage = Hidden(Picture("VideoLoading", dialog, 0, -30, "loading_icon").gameObject);
        Button("DailyChallengeButton", dialog, 0, -200, magic.OnGetMagicDailyChallenge, "menu_daily");
        Button("CloseButton", dialog, 380, 450, lc.HideMagicStorePanel, "close");
        // (300, 890) matches the top magic button's place, top bar y 890 and button x 300, and the
        // two marks below copy the store buttons' offsets, because the store panel and its dialog
        // both sit at (0, 0).
        magic.magicImagePos = Ui("MagicImagePos", canvas, 300, 890);
        magic.signInButtonPos = Ui("SignInPos", canvas, 0, 250);
        magic.loadAdVideoButtonPos = Ui("VideoPos", canvas, 0, 50);
        magic.magicStorePanel = panel;
        lc.magicstorePanel = panel;

        // A root UI object with an Image and a CanvasGroup, made into a prefab and given the magic
        // icon sprite on the returned copy.
        GameObject flyingMagic = MakePrefab(Ui("FlyingMagic", null, 0, 0, typeof(Image), typeof(CanvasGroup)));
        flyingMagic.GetComponent<Image>().sprite = Art("icon_magic");
        magic.magicImage = flyingMagic;
        GameObject animMagic = Node("AnimMagic", null, typeof(SpriteRenderer));
        animMagic.GetComponent<SpriteRenderer>().sprite = Art("magic_star");
        animMagic.GetComponent<SpriteRenderer>().sortingOrder = 150;
        Node("Particle AbsorptionStar System", animMagic.transform, typeof(ParticleSystem), typeof(ParticleSystemRenderer));
        magic.animMagic = MakePrefab(animMagic);

        GameObject getMagic = Hidden(Ui("GetMagicPanel", canvas, 0, 0, typeof(Image)));
        Label("Title", getMagic.transform, 0, 200, "got_magic");
        magic.magicNumTextImage = Picture("MagicNumTextImage", getMagic.transform, 0, 0, null);
        // Range(0, 7) loads seven sprites, magic_left_0 to magic_left_6.
        magic.magicNumTextSpriteList = Enumerable.Range(0, 7).Select(i => Art("magic_left_" + i)).ToArray();
        Button("OkButton", getMagic.transform, 0, -200, magic.CloseGetMagicPanel, "dlg_ok");
        magic.getMagicPanel = getMagic;

        // Both masks start inactive and are stored only on Magic.
        magic.magicLoadMaskPanel = Hidden(Ui("MagicLoadMask", canvas, 0, 0, typeof(Image)));
        magic.loadingPanel = Hidden(Picture("MagicLoading", canvas, 0, 0, "loading_icon").gameObject);
    }

    private static void BuildDialogs(Transform canvas, LevelController lc)
    {
        GameObject loading = Hidden(Ui("LoadingPanel", canvas, 0, 0, typeof(Loading)));
        Loading spinner = loading.GetComponent<Loading>();
        spinner.rotateObject = Picture("Spinner", loading.transform, 0, 0, "loading_icon").gameObject;
        // The four dots sit at the corners (±40, ±40) around the spinner's centre.
        spinner.item1 = Picture("Dot1", loading.transform, -40, 40, "loading_dot");
        spinner.item2 = Picture("Dot2", loading.transform, 40, 40, "loading_dot");
        spinner.item3 = Picture("Dot3", loading.transform, 40, -40, "loading_dot");
        spinner.item4 = Picture("Dot4", loading.transform, -40, -40, "loading_dot");
        Label("LoadingText", loading.transform, 0, -120, "loading");
        lc.loadingPanel = loading;

        GameObject netError = Hidden(Ui("NetErrorDialog", canvas, 0, 0, typeof(Image)));
        Label("Title", netError.transform, 0, 150, "net_error");
        Label("Message", netError.transform, 0, 50, "net_error_message");
        Button("OkButton", netError.transform, 0, -150, lc.HideNetErrorDialog, "dlg_ok");
        lc.netErrorDlg = netError;

        // One builder makes both dialogs; only the lose dialog gets the magic button.
        lc.autoCompletePanel = DialogPanel("AutoCompletePanel", canvas, false);
        lc.loseDialogPanel = DialogPanel("LoseDialogPanel", canvas, true);

        GameObject pause = Hidden(Ui("PausePanel", canvas, 0, 0, typeof(Image)));
        PauseDialog pauseDialog = Add<PauseDialog>(pause);
        Label("Title", pause.transform, 0, 300, "pause");
        pauseDialog.switchOn = Art("switch_on");
        pauseDialog.switchOff = Art("switch_off");
        // Passing false leaves out the CheckImage child that the options dialog's switches get.
        pauseDialog.soundButton = Switch("SoundSwitch", pause.transform, 150, "sound", false);
        pauseDialog.musicButton = Switch("MusicSwitch", pause.transform, 50, "music", false);
        Button("ContinueButton", pause.transform, 0, -150, pauseDialog.OnContinueButtonClick, "continue");
        lc.pausePanel = pause;
    }

    private static GameObject DialogPanel(string name, Transform canvas, bool withMagic)
    {
        GameObject panel = Hidden(Ui(name, canvas, 0, 0, typeof(Image)));
        Dialog dialog = Add<Dialog>(panel);
        // The title, message and button texts are Value texts with no LocalizedText, so the Dialog
        // fills them in.
        dialog.titleText = Value("Title", panel.transform, 0, 250);
        dialog.messageText = Value("Message", panel.transform, 0, 120);
        // Button gets no localizedId here, so no Label child is created; the Value call then adds
        // one named "Label" for positiveText. The Yes button sits at +200 and No at -200.
        dialog.positiveText = Value("Label", Button("YesButton", panel.transform, 200, -100, dialog.OnPositiveClick).transform, 0, 0);
        dialog.negtiveText = Value("Label", Button("NoButton", panel.transform, -200, -100, dialog.OnNegtiveClick).transform, 0, 0);
        if (withMagic)
        {
            dialog.magicText = Value("Label", Button("MagicButton", panel.transform, 0, -250, dialog.OnMagicClick, null, "icon_magic").transform, 0, 0);
        }
        Button("CloseButton", panel.transform, 380, 250, dialog.OnCloseClick, "close");
        return panel;
    }

    private static void BuildGameOver(Transform canvas, LevelController lc, GameObject level)
    {
        GameObject panel = Hidden(Ui("GameOverPanel", canvas, 0, 0));
        GameOverScript over = Add<GameOverScript>(panel);
        over.level = level;
        // The win board and the result panel both start inactive inside the panel, which is itself
        // inactive.
        GameObject winBoard = Hidden(Ui("WinBoard", panel.transform, 0, 300, typeof(Image)));
        Label("WinText", winBoard.transform, 0, 0, "congratulations");
        // WinBoard is given the game-over panel as its gameOver object.
        Add<WinBoard>(winBoard).gameOver = panel;
        over.winBoardPanel = winBoard;

        GameObject result = Hidden(Ui("ResultPanel", panel.transform, 0, 0, typeof(Image)));
        over.resultPanel = result;
        // The Vegas and normal boards share the position (0, 100) inside the result panel; neither
        // is hidden here.
        Transform vegas = Ui("VegasScoreBoard", result.transform, 0, 100).transform;
        over.vegasScoreBoard = vegas.gameObject;
        // Rows are 80 pixels apart, from 160 down to -160.
        over.vegasScoreValue = Row(vegas, "Score", 160, "score");
        over.vegasTimeValue = Row(vegas, "Time", 80, "time");
        over.vegasMovesValue = Row(vegas, "Moves", 0, "moves");
        over.vegasBestTimeValue = Row(vegas, "BestTime", -80, "best_time");
        over.vegasGamesWonValue = Row(vegas, "GamesWon", -160, "games_won");
        Transform normal = Ui("NormalScoreBoard", result.transform, 0, 100).transform;
        over.normalScoreBoard = normal.gameObject;
        over.pointsValue = Row(normal, "Points", 160, "points");
        over.timeBonusValue = Row(normal, "TimeBonus", 80, "time_bonus");
        over.totalScoreValue = Row(normal, "TotalScore", 0, "total_score");
        over.highScoreValue = Row(normal, "HighScore", -80, "high_score");
        over.gamesWonValue = Row(normal, "GamesWon", -160, "games_won");
        over.crown = Picture("Crown", result.transform, 0, 380, "crown");
        over.heart = Picture("Heart", result.transform, 0, 300, "heart").gameObject;
        // The new-deal button has no localized label; its text is the Value child stored in
        // newDealText.
        over.newDealButton = Button("NewDealButton", result.transform, 0, -300, lc.OnGameOverDoneClick);
        over.newDealText = Value("NewDealText", over.newDealButton.transform, 0, 0);
        Button("RetryButton", result.transform, 0, -420, lc.OnGameOverRetry, "dlg_retry");
        lc.gameOverPanel = panel;
    }

    /// <summary>
    /// Puts a localized label at x -150 and a value text at x 200 on the same y, and returns only
    /// the value text.
    /// </summary>
    private static Text Row(Transform board, string name, float y, string localizedId)
    {
        Label(name + "Label", board, -150, y, localizedId);
        return Value(name + "Value", board, 200, y);
    }

    private static void BuildAds(Transform canvas, LevelController lc)
    {
        // At y -1920 the panel starts 1920 pixels below the canvas centre, below the bottom of any
        // screen under 3840 pixels high.
        GameObject panel = Hidden(Ui("NewGameADPanel", canvas, 0, -1920));
        NewGameNativeAd ad = Add<NewGameNativeAd>(panel);
        ad.title = Value("Title", panel.transform, 0, 400);
        ad.socialContext = Value("SocialContext", panel.transform, 0, 340);
        ad.coverImage = Picture("Cover", panel.transform, 0, 0, null);
        ad.iconImage = Picture("Icon", panel.transform, -380, 400, null);
        // The three ad buttons are stored on lc, while the text of the call-to-action button goes
        // to the ad component.
        lc.newGameCallToAction_Full = Button("CallToActionButton", panel.transform, 0, -400, null, null, "ad_action");
        ad.callToAction = Value("Label", lc.newGameCallToAction_Full.transform, 0, 0);
        lc.newGameActionButton_Full = Button("ActionButton", panel.transform, 0, -300, null, null, "ad_action");
        lc.newGameIconButton_Full = Button("IconButton", panel.transform, -380, 300, null, null, "ad_icon");
        // The close button and the countdown text share the spot (460, 860).
        ad.closeButton = Button("CloseButton", panel.transform, 460, 860, ad.OnCloseClick, "close").gameObject;
        ad.countDownText = Value("CountDownText", panel.transform, 460, 860);
        ad.shouldCountDown = true;
        lc.newGameADPanel_Full = panel;
        lc.newGameImpression = Hidden(Ui("NewGameImpression", canvas, 0, 0));
    }

    private static GameObject HowToPlayPrefab()
    {
        GameObject panel = Ui("HowToPlay", null, 0, 0, typeof(Image), typeof(HowToPlay));
        panel.GetComponent<HowToPlay>().TeachingImageList = Enumerable.Range(0, 5).Select(i => Art("teaching_" + i)).ToArray();
        Picture("TeachImage", panel.transform, 0, 200, "teaching_0");
        Value("teachingText", panel.transform, 0, -250);
        Button("RightArrow", panel.transform, 400, 0, null, null, "arrow_right");
        Button("LeftArrow", panel.transform, -400, 0, null, null, "arrow_left");
        Transform bar = Ui("BarImage", panel.transform, 0, 600, typeof(Image)).transform;
        Label("Title", bar, 0, 0, "how_to_play");
        Button("CloseButton", bar, 400, 0, null, "close");
        Value("currentNumText", panel.transform, 0, -400);
        return MakePrefab(panel);
    }
}
