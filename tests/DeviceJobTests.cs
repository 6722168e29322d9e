/*
 * Save and resume, the bottom bar, the device language, the screen's effects, app events and the
 * rating prompt, played through the host.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>
/// Each test builds a new Player and runs step strings through Play: taps and drags at world
/// coordinates, clicks on hierarchy paths, waits, key presses, screen captures and pause. It then
/// checks the captured screens, element texts, counted output lines and saved files.
/// </summary>
public class DeviceJobTests
{
    private const string OPTIONS = "Canvas/OptionsPanel/DialogImage/";
    private const string MENU = "Canvas/PlayMenuPanel/MenuDialog/";
    /// <summary>
    /// The gift bubble's position as a screen dump prints it. Line uses it to pick out the line of
    /// the bubble or its light.
    /// </summary>
    private const string BUBBLE = "(-4.60, 8.90)";

    /// <summary>
    /// Gives null when no line holds the text, which lets a test assert that something, such as a
    /// score effect, is not on screen.
    /// </summary>
    private static string Line(string screen, string text)
    {
        return screen.Split('\n').FirstOrDefault(l => l.Contains(text));
    }

    // The face-up cards; the stock's face-down pile is renumbered on a resume, unseen.
    private static string Faces(string screen)
    {
        // Two screens compare equal here only when their card lines match one for one, whatever
        // else differs.
        return string.Join("\n", screen.Split('\n').Where(l => l.Contains("/cards/")));
    }

    [Fact]
    public void PauseSavesTheDealAndTheNextStartResumesItWithOptionsRecordsAndSessionKept()
    {
        var player = new Player();
        player.Play("tap -0.02 3.56", "tap 4.56 6.91", "wait 2", "click Canvas/BottomBar/OptionsButton", "click " + OPTIONS + "SoundSwitch",
            "click " + OPTIONS + "CloseButton", "screen", "pause");
        // The time read at the pause is compared later with the resumed screen's TimeText, so the
        // clock must come back unchanged.
        string cards = Faces(player.Screen), time = player.Text("Canvas/TopBar/TimeText");
        Assert.Equal("15", player.Text("Canvas/TopBar/ScoreText"));

        player.Play("click Canvas/BottomBar/OptionsButton", "screen", "click " + OPTIONS + "CloseButton", "click Canvas/BottomBar/PlayButton",
            "click " + MENU + "VegasButton", "wait 2", "tap 4.56 6.91", "screen", "pause");
        // screens[0] is taken with the options panel open, which is why it can show the sound
        // switch still off from the first run.
        string[] screens = player.Screens;
        Assert.Equal(cards, Faces(screens[0]));
        Assert.Contains("ScoreText  \"15\"", screens[0]);
        Assert.Contains("TimeText  \"" + time + "\"", screens[0]);
        Assert.Contains(OPTIONS + "SoundSwitch  [button]  switch_off", screens[0]);
        // The Vegas deal counted the resumed deal's two moves as a game played.
        Assert.Equal(1, player.Load<GameRecord>("gr.dat").totalGames);
        Assert.Equal(2, player.Load<GameSession>("ses.dat").totalCount);
        cards = Faces(player.Screen);

        player.Play("screen", "click Canvas/BottomBar/PlayButton", "click " + MENU + "NewButton", "pause");
        Assert.Equal(cards, Faces(player.Screen));
        Assert.Equal("Vegas", player.Text("Canvas/GameModePanel/GameModeText"));
        Assert.Equal("-52", player.Text("Canvas/TopBar/ScoreText"));
        Assert.Equal(2, player.Load<GameRecord>("gr.dat").totalGames);
        Assert.True(player.Load<GameOptions>("go.dat").soundOff);
    }

    [Fact]
    public void TappingTheTableHidesAndShowsTheBottomBarWhichHidesItselfAndTheBannerShowsWhileItIsHidden()
    {
        var player = new Player();
        player.UseAds();
        player.Play("tap 0 -3", "screen", "tap 0 -3", "screen", "wait 11", "screen");
        // screens[0] follows the first tap (bar hidden) and screens[1] the second tap (bar back).
        // screens[2] follows the 11-second wait, after which the bar has hidden itself, so screens
        // 0 and 2 must look alike.
        string[] screens = player.Screens;
        foreach (int hidden in new[] { 0, 2 })
        {
            Assert.Contains("arrow_up  (0.00, -9.26)", screens[hidden]);
            Assert.DoesNotContain("Canvas/BottomBar/", screens[hidden]);
            Assert.DoesNotContain("Canvas/MagicButton", screens[hidden]);
            Assert.DoesNotContain("Canvas/GameModePanel", screens[hidden]);
        }
        Assert.Contains("arrow_up  (0.00, -10.26)", screens[1]);
        Assert.Contains("Canvas/BottomBar/HintButton", screens[1]);
        Assert.Contains("Canvas/MagicButton  [button]", screens[1]);
        Assert.Contains("Canvas/GameModePanel/GameModeText", screens[1]);
        Assert.Equal(2, player.Count("ad: admob banner banner_admob shown"));
        Assert.Equal(2, player.Count("ad: admob banner banner_admob hidden"));
    }

    [Fact]
    public void LabelsAndTheGamesTextsReadInTheDeviceLanguageAndAnUnknownOneFallsBackToEnglish()
    {
        // Each row gives a locale string, then the texts expected for the game mode, the quit
        // question and its two buttons. The Japanese row expects the English texts.
        var cases = new[]
        {
            ("fr_FR.UTF-8", "Donne gagnante", "Voulez-vous quitter le jeu ?", "Oui", "Fermer"),
            ("vi_VN.UTF-8", "Ván có lời giải", "Bạn có muốn thoát trò chơi không?", "Có", "Đóng"),
            ("ja_JP.UTF-8", "Winning Deal", "Do you want to quit the game?", "Yes", "Close"),
        };
        foreach (var (language, mode, question, yes, close) in cases)
        {
            var player = new Player { Language = language };
            player.Play("key escape", "screen");
            Assert.Equal(mode, player.Text("Canvas/GameModePanel/GameModeText"));
            Assert.Equal(question, player.Text("Canvas/AutoCompletePanel/Message"));
            Assert.Equal(yes, player.Text("Canvas/AutoCompletePanel/YesButton/Label"));
            Assert.Equal(close, player.Text("Canvas/AutoCompletePanel/CloseButton/Label"));
        }
    }

    [Fact]
    public void TheScreenFitsAndShowsTheBubbleTheHintsHighlightAndScoreEffectsOnlyWithTheOptionOn()
    {
        var player = new Player();
        player.Play("screen", "wait 0.6", "screen", "tap -0.02 3.56", "screen",
            "click Canvas/BottomBar/OptionsButton", "click " + OPTIONS + "ScoreAnimationSwitch", "click " + OPTIONS + "CloseButton",
            "tap -1.55 3.90", "screen", "wait 0.55", "screen",
            "click Canvas/BottomBar/HintButton", "screen", "wait 0.25", "screen", "wait 0.5", "screen", "drag -4.6 8.9 0 0", "screen");
        // Screens by index: 0 at start, 1 after 0.6 s, 2 after the tap with score effects still
        // off, 3 after the tap with them on, 4 after 0.55 s more. Screens 5, 6 and 7 come at the
        // hint, 0.25 s after it and 0.75 s after it, and 8 after the drag from the bubble to the
        // centre.
        string[] s = player.Screens;
        // On the 9:16 screen nothing is stretched; the bubble rests, its light is off.
        Assert.Contains("  Themes/Halloween/background  (0.00, 0.00)  #-100\n", s[0]);
        Assert.Contains("  top_bar  (0.00, 8.90)  #-50\n", s[0]);
        Assert.Contains("  Canvas/BottomBar  1080 x 186\n", s[0]);
        Assert.Equal("  gift_bubble  " + BUBBLE + "  #-40", Line(s[0], BUBBLE));
        // The regex needs an alpha from 0.1 to just under 1, so the light must be partway on.
        Assert.Matches("gift_light .* alpha 0\\.[1-9]", Line(s[1], BUBBLE));
        Assert.Null(Line(s[2], "ScoreEffect"));
        // The +10 effect must read x -4.56 and a y from 7.20 up to below 8, so any y in that band
        // passes.
        Assert.Matches("^  ScoreEffect\\(Clone\\)  \"\\+10\"  \\(-4\\.56, 7\\.[2-9]", Line(s[3], "\"+10\""));
        Assert.Null(Line(s[4], "ScoreEffect"));
        Assert.Contains("  scale 1.", Line(s[4], BUBBLE));
        Assert.DoesNotContain("alpha", Line(s[5], "highlight"));
        Assert.Contains("alpha 0.", Line(s[6], "highlight"));
        Assert.Null(Line(s[7], "highlight"));
        Assert.Matches("^  gift_(bubble|light) ", Line(s[8], BUBBLE));

        // A 3:4 screen widens the background, the top bar and the bottom bar by 4/3 (the background
        // in height too); taps and drags land where the screen shows the cards.
        player = new Player { ScreenSize = "1536x2048" };
        player.Play("tap -0.02 3.56", "drag -1.55 3.90 -4.56 6.91", "tap 4.56 6.91", "screen");
        // The 4/3 comes from the aspect ratios: 1536/2048 = 0.75 against 9/16 = 0.5625, and 0.75 /
        // 0.5625 = 1.33. The bottom bar's 1080 becomes 1440 the same way.
        Assert.Equal("Themes/Halloween/background #-100  scale 1.33, 1.33", player.At(0, 0));
        Assert.Equal("top_bar #-50  scale 1.33, 1.00", player.At(0, 8.9f));
        Assert.NotNull(player.Shown("Canvas/BottomBar  1440 x 186"));
        // The pile at (-4.56, 6.91) must read 40_heart_2 with two cards under it, which holds only
        // if the taps and the drag hit the cards where the 3:4 screen shows them.
        Assert.Equal("Themes/Halloween/cards/40_heart_2 #2  (+2 under)", player.At(-4.56f, 6.91f));
        Assert.Equal("Themes/Halloween/cards/01_spade_2 #0", player.At(1.72f, 6.91f));
    }

    [Fact]
    public void WinsAndShareReachTheActivityAndAnalyticsAndTheThirdWinAsksOnceForARating()
    {
        var player = new Player();
        const string ACTIVITY = "Android: com.puzzlegame.card.solitaireseasons.UnityPlayerActivity.";
        for (int win = 1; win <= 4; win++)
        {
            // Each round saves the same deal first, so every round starts from it and its one tap
            // must end in a win within the 5-second wait.
            player.Save(Player.Deal(GameMode.Winning, "Q1K2K3K4", "", "", "/K1"));
            player.Play("click Canvas/BottomBar/OptionsButton", "click " + OPTIONS + "ShareButton", "click " + OPTIONS + "CloseButton",
                "tap -4.60 4.58", "wait 5");
            // One share and one win are expected in every round, so these counts cover only the
            // latest run. first_win is expected in round 1 alone, and the rating prompt in round 3
            // alone, not again in round 4.
            Assert.Equal(1, player.Count(ACTIVITY + "shareApp()"));
            Assert.Equal(1, player.Count("analytics: ui_options share_app"));
            Assert.Equal(1, player.Count("analytics: play_win Winning"));
            Assert.Equal(win == 1 ? 1 : 0, player.Count(ACTIVITY + "logEvent(first_win)"));
            Assert.Equal(win == 3 ? 1 : 0, player.Count(ACTIVITY + "showRating()"));
        }
    }
}
