/*
 * The new game menu, options, pause, themes, how to play and the back key, played through the host.
 */
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;

public class MenuJobTests
{
    /// <summary>
    /// MENU already carries the click command; OPTIONS and HOW are bare paths, so callers put
    /// "click " in front of them.
    /// </summary>
    private const string MENU_PATH = "Canvas/PlayMenuPanel/MenuDialog/";
    private const string MENU = "click " + MENU_PATH;
    private const string OPTIONS = "Canvas/OptionsPanel/DialogImage/";
    private const string HOW = "Canvas/HowToPlay(Clone)/";

    /// <summary>What a path showed on each `screen` that showed it, in order: its sprite or "text".</summary>
    private static string[] Seen(Player player, string path)
    {
        // The path is escaped, so "HowToPlay(Clone)" matches literally. Two spaces must follow the
        // path, so a child such as "SoundSwitch/CheckImage" never counts as its parent. Output
        // holds only the last Play, so the array has one entry per `screen` of that Play that
        // showed the path.
        return Regex.Matches(player.Output, "\n  " + Regex.Escape(path) + "  (?:\\[button\\]  )?(.*)").Select(m => m.Groups[1].Value).ToArray();
    }

    // The menu's ad, share, replay of the same deal, the daily calendar and each kind of deal.
    [Fact]
    public void PlayMenuShowsItsAdAndDealsEachKindOfGame()
    {
        var player = new Player();
        player.UseAds();
        player.Play("tap -0.02 3.56", "click Canvas/BottomBar/PlayButton", MENU + "CloseButton", "click Canvas/BottomBar/PlayButton",
            "screen", MENU + "ShareButton", MENU + "ReplayButton", "wait 3", "screen");
        Assert.Equal(new[] { "\"Ad menu_fb\"" }, Seen(player, "Canvas/PlayMenuPanel/MenuAD/Title"));
        Assert.Equal(1, player.Count("UnityPlayerActivity.shareApp()"));
        Assert.Equal("Themes/Halloween/cards/39_heart_A #3", player.At(-0.02f, 3.56f));
        Assert.Null(player.Shown(MENU_PATH + "NewButton"));

        // This Play replaces Output, so every check below sees only its seven screens: the
        // starting deal, QUICK, daily, Vegas, new, random and QUICK again.
        player.Play("screen", "click Canvas/BottomBar/PlayButton", MENU + "QuickButton", "wait 3", "screen",
            "click Canvas/BottomBar/PlayButton", MENU + "DailyButton", "wait 1", "screen", "click DailyCanvas/CloseButton",
            "click Canvas/BottomBar/PlayButton", MENU + "VegasButton", "wait 3", "screen",
            "click Canvas/BottomBar/PlayButton", MENU + "NewButton", "wait 3", "screen",
            "click Canvas/BottomBar/PlayButton", MENU + "RandomButton", "wait 3", "screen",
            "click Canvas/BottomBar/PlayButton", MENU + "QuickButton", "wait 3", "screen", "pause");
        Assert.Equal(new[] { "\"Daily challenge\"" }, Seen(player, "DailyCanvas/Title"));
        // The daily screen shows no mode text, so there are six entries for seven screens.
        Assert.Equal(new[] { "\"Winning Deal\"", "\"QUICK\"", "\"Vegas\"", "\"Winning Deal\"", "\"Random Deal\"", "\"QUICK\"" },
            Seen(player, "Canvas/GameModePanel/GameModeText"));
        // The fourth screen is the Vegas deal, the only one that shows the -52 stake.
        Assert.Equal(new[] { "\"0\"", "\"0\"", "\"0\"", "\"-52\"", "\"0\"", "\"0\"", "\"0\"" }, Seen(player, "Canvas/TopBar/ScoreText"));
        string[] screens = player.Screens;
        // Each QUICK deal is checked against the screen just before it: screens 0 and 1, then 5
        // and 6.
        AssertQuickDealOf(screens[0], screens[1]);
        AssertQuickDealOf(screens[5], screens[6]);
        Assert.Equal(GameMode.Quick, player.Load<GameState>("gs.dat").gameMode);
    }

    /// <summary>The tableau's cards on a screen, each as "name x #order".</summary>
    private static string[] Tableau(string screen)
    {
        // The lookahead drops the row at y 6.91, which holds the stock and waste. For example, "
        // Themes/Halloween/cards/42_heart_4  (-4.60, 4.58)  #0" becomes
        // "Themes/Halloween/cards/42_heart_4 -4.60 #0".
        return Regex.Matches(screen, "\n  (\\S+/card\\S*)  \\((\\S+), (?!6\\.91)\\S+\\)  (#\\d+)")
            .Select(m => m.Groups[1].Value + " " + m.Groups[2].Value + " " + m.Groups[3].Value).ToArray();
    }

    // QUICK deals the deal that showed before it again: its 28 tableau cards in the usual shape, all face
    // up (those that showed lie where they lay), and the stock full.
    private static void AssertQuickDealOf(string before, string quick)
    {
        string[] cards = Tableau(quick);
        float[] columns = { -4.60f, -3.07f, -1.55f, -0.02f, 1.51f, 3.03f, 4.56f };
        // Column col holds col+1 rows, so the expected slots number 1+2+…+7 = 28, each like "-4.60
        // #0".
        var shape = columns.SelectMany((x, col) => Enumerable.Range(0, col + 1).Select(row => string.Format("{0:F2} #{1}", x, row)));
        // The card name holds no space, so cutting at the first space leaves "x #order". Sorting
        // both sides lets the lines appear in any order.
        Assert.Equal(shape.Order(), cards.Select(c => c.Substring(c.IndexOf(' ') + 1)).Order());
        Assert.DoesNotContain(cards, c => c.Contains("cardback"));
        // Every card that was face up before must lie at the same x and order after QUICK.
        Assert.Subset(cards.ToHashSet(), Tableau(before).Where(c => !c.Contains("cardback")).ToHashSet());
        Assert.Contains("cardback  (4.56, 6.91)  #53  (+24 under)", quick);
    }

    // Each switch flips its sprite and check mark and is kept in go.dat; draw 3 under Vegas asks first
    // (no, or the back key, closes only the question).
    [Fact]
    public void OptionsSwitchesShowAndKeepTheirStateAndDraw3UnderVegasAsksFirst()
    {
        var player = new Player();
        // There are three screens here: with the Draw 3 question open, after No then the back key,
        // and after the four switches and share. A fourth screen follows the magic store.
        player.Play("click Canvas/BottomBar/PlayButton", MENU + "VegasButton", "wait 3", "click Canvas/BottomBar/OptionsButton",
            "click " + OPTIONS + "Draw3Switch", "screen", "click Canvas/AutoCompletePanel/NoButton", "click " + OPTIONS + "Draw3Switch",
            "key escape", "screen", "click " + OPTIONS + "Draw3Switch", "click Canvas/AutoCompletePanel/YesButton", "wait 3", "click Canvas/BottomBar/OptionsButton",
            "click " + OPTIONS + "SoundSwitch", "click " + OPTIONS + "MusicSwitch", "click " + OPTIONS + "AutoHintSwitch",
            "click " + OPTIONS + "ScoreAnimationSwitch", "click " + OPTIONS + "ShareButton", "screen",
            "click " + OPTIONS + "GetMagicButton", "wait 1", "screen");
        // The question shows only on the first screen, so the back key closed it without turning
        // Draw 3 on.
        Assert.Equal(new[] { "\"In Vegas mode, changing Draw 3 starts a new deal. Continue?\"" }, Seen(player, "Canvas/AutoCompletePanel/Message"));
        // Two Vegas starts come from the menu pick and from Yes to the question.
        Assert.Equal(2, player.Count("play_start Vegas"));
        foreach (string name in new[] { "Sound", "Music", "AutoHint" })
        {
            Assert.Equal(new[] { "switch_on", "switch_on", "switch_off" }, Seen(player, OPTIONS + name + "Switch"));
            // Check marks show only on the screens where the switch reads on: two here, one below.
            Assert.Equal(2, Seen(player, OPTIONS + name + "Switch/CheckImage").Length);
        }
        foreach (string name in new[] { "Draw3", "ScoreAnimation" })
        {
            Assert.Equal(new[] { "switch_off", "switch_off", "switch_on" }, Seen(player, OPTIONS + name + "Switch"));
            Assert.Single(Seen(player, OPTIONS + name + "Switch/CheckImage"));
        }
        GameOptions kept = player.Load<GameOptions>("go.dat");
        // The soundOff, musicOff and autoHintOff flags are true because those switches were turned
        // off. Vegas scoring survives the Draw 3 redeal.
        Assert.True(kept.draw3 && kept.soundOff && kept.musicOff && kept.autoHintOff && !kept.scoreAnimationOff && kept.IsVegasScore());
        Assert.Equal(1, player.Count("UnityPlayerActivity.shareApp()"));
        Assert.Equal("Magic store", player.Text("Canvas/MagicStorePanel/MagicStoreDialog/Title"));
        Assert.Null(player.Shown(OPTIONS + "Title"));
    }

    // The clock stops while paused; the pause switches are kept and honoured at the next start.
    [Fact]
    public void PauseStopsTheClockAndSwitchesSoundAndMusic()
    {
        var player = new Player();
        player.Play("tap -0.02 3.56", "wait 1", "click Canvas/TopBar/PauseButton", "wait 5", "screen",
            "click Canvas/PausePanel/SoundSwitch", "click Canvas/PausePanel/MusicSwitch", "screen",
            "click Canvas/PausePanel/ContinueButton", "wait 3", "screen");
        // The five seconds spent paused do not move the clock.
        Assert.Equal(new[] { "\"0:01\"", "\"0:01\"", "\"0:05\"" }, Seen(player, "Canvas/TopBar/TimeText"));
        Assert.Equal(new[] { "switch_on", "switch_off" }, Seen(player, "Canvas/PausePanel/SoundSwitch"));
        Assert.Equal(new[] { "switch_on", "switch_off" }, Seen(player, "Canvas/PausePanel/MusicSwitch"));
        Assert.Null(player.Shown("Canvas/PausePanel/Title"));

        // A new Play starts the game again with the saved switches, so no sound or music line may
        // appear.
        player.Play("click Canvas/BottomBar/OptionsButton");
        Assert.Equal(0, player.Count("audio: AudioBg") + player.Count("audio: AudioPop"));
    }

    // The other theme redraws the background, the button icons, every card and the check marks.
    [Fact]
    public void ThemeChangesBackgroundIconsAndCards()
    {
        var player = new Player();
        // Theme0Button picks the other theme. The screen then shows the Default paths.
        player.Play("click Canvas/BottomBar/ThemeButton", "click Canvas/ThemePanel/ThemeDialog/Theme0Button", "screen");
        Assert.DoesNotContain("Themes/Halloween", player.Screen);
        Assert.Equal("Themes/Default/background #-100", player.At(0, 0));
        Assert.Equal("Themes/Default/cards/42_heart_4 #0", player.At(-4.60f, 4.58f));
        Assert.StartsWith("Themes/Default/cardback #53", player.At(4.56f, 6.91f));
        // Nine button icons are redrawn from the Default theme.
        Assert.Equal(9, Regex.Matches(player.Screen, "  Themes/Default/icon_").Count);
        Assert.Equal(new[] { "theme_checked" }, Seen(player, "Canvas/ThemePanel/ThemeDialog/Theme0Button/Check"));
        Assert.Equal(new[] { "theme_unchecked" }, Seen(player, "Canvas/ThemePanel/ThemeDialog/Theme1Button/Check"));
    }

    // Five pages by arrows and swipes, the page's text in the device language, then close.
    [Fact]
    public void HowToPlayTurnsPagesByArrowsAndSwipesAndCloses()
    {
        var player = new Player { Language = "fr_FR.UTF-8" };
        // The page trace runs: start at 1, two right arrows reach 3, and three left drags would
        // reach 6 but stop at 5. A right drag then goes back to 4, and the left arrow to 3.
        player.Play("click Canvas/BottomBar/OptionsButton", "click " + OPTIONS + "HowToPlayButton", "wait 1", "screen",
            "click " + HOW + "RightArrow", "click " + HOW + "RightArrow", "drag 3 0 -3 0", "drag 3 0 -3 0", "drag 3 0 -3 0", "screen",
            "drag -3 0 3 0", "click " + HOW + "LeftArrow", "screen", "click " + HOW + "BarImage/CloseButton", "wait 1", "tap -0.02 3.56", "screen");
        Assert.Equal(new[] { "\"1 / 5\"", "\"5 / 5\"", "\"3 / 5\"" }, Seen(player, HOW + "currentNumText"));
        Assert.Equal(new[] { "teaching_0", "teaching_4", "teaching_2" }, Seen(player, HOW + "TeachImage"));
        // The right arrow is missing on page 5 and the left arrow on page 1, so each arrow shows
        // on two of the three pages.
        Assert.Equal(new[] { "arrow_right", "arrow_right" }, Seen(player, HOW + "RightArrow"));
        Assert.Equal(new[] { "arrow_left", "arrow_left" }, Seen(player, HOW + "LeftArrow"));
        Assert.Equal("\"Le but est de monter les quatre fondations par couleur, de l'As au Roi.\"", Seen(player, HOW + "teachingText")[0]);
        // The fourth screen, taken after closing, shows no teaching image.
        Assert.Null(player.Shown(HOW + "TeachImage"));
        // The tap after closing reaches the table, which shows this card at the waste place.
        Assert.StartsWith("Themes/Halloween/cards/39_heart_A", player.At(-4.56f, 6.91f));
    }

    // The back key closes the open panel, else asks to quit; yes saves and quits, after the quit ad if one is loaded.
    [Fact]
    public void BackKeyClosesPanelsThenAsksToQuitAndSaves()
    {
        var player = new Player();
        // Each back key before the tap closes the panel just opened. After the tap, the first back
        // key asks to quit, the second closes the question, and the third asks again before Yes.
        player.Play("click Canvas/BottomBar/OptionsButton", "key escape", "click Canvas/BottomBar/PlayButton", "key escape",
            "click Canvas/BottomBar/ThemeButton", "key escape", "tap -0.02 3.56", "screen",
            "key escape", "screen", "key escape", "screen", "key escape", "click Canvas/AutoCompletePanel/YesButton");
        // The title and message show on only one screen: the one taken while the first question
        // was open.
        Assert.Equal(new[] { "\"Quit Game\"", "\"Do you want to quit the game?\"" },
            Seen(player, "Canvas/AutoCompletePanel/Title").Concat(Seen(player, "Canvas/AutoCompletePanel/Message")));
        Assert.Empty(Seen(player, OPTIONS + "Title").Concat(Seen(player, "Canvas/ThemePanel/ThemeDialog/Title")).Concat(Seen(player, MENU_PATH + "NewButton")));
        Assert.Equal(1, player.Count("Application.Quit"));
        // The single tap is the one move, and quitting saved it.
        Assert.Equal(1, player.Load<GameState>("gs.dat").moves);

        var withAd = new Player();
        withAd.UseAds();
        withAd.Play("key escape", "wait 1", "click Canvas/AutoCompletePanel/YesButton");
        // An index of at least 1 means the ad line printed, and it came before the quit.
        Assert.InRange(withAd.Output.IndexOf("interstitial quit_fb shown"), 1, withAd.Output.IndexOf("Application.Quit"));
    }
}
