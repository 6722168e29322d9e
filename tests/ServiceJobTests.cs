/*
 * The jobs that rest on the services: the magic wand and its store, the daily challenge from the
 * card server, and the ads that adsconfig.json turns on.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Xunit;

public class ServiceJobTests
{
    /// <summary>
    /// The day number is appended to this prefix to name one day's button, so DAYS + 5 gives
    /// "DailyCanvas/Days/Day5".
    /// </summary>
    private const string DAYS = "DailyCanvas/Days/Day";
    private const string WAND = "Canvas/MagicButton";
    private const string STORE = "Canvas/MagicStorePanel/MagicStoreDialog";
    private const string MENU = "Canvas/PlayMenuPanel/MenuDialog";

    /// <summary>
    /// Read once for the whole class, so the calendar checks, the server request and the saved
    /// prefs all compare against the same date.
    /// </summary>
    private static readonly DateTime Today = DateTime.Now.Date;

    [Fact]
    public async Task DailyChallengeDealsTheServersDayAndAWinMarksItSolvedWithTwoMagic()
    {
        var player = new Player();
        player.Play("click Canvas/BottomBar/PlayButton", "click " + MENU + "/DailyButton", "wait 1", "screen",
            "click " + DAYS + Today.Day, "wait 3", "pause");
        Assert.Equal(Today.ToString("MMMM yyyy", new CultureInfo("en-US")), player.Text("DailyCanvas/MonthText"));
        Assert.EndsWith("day", player.Shown(DAYS + Today.Day));
        // Day + 1 is checked only below 28 because every month has a day 28 but not always a day
        // 29 to 31: on the 30th of a 30-day month, "Day31" would name no button.
        if (Today.Day < 28)
        {
            Assert.EndsWith("day_locked", player.Shown(DAYS + (Today.Day + 1)));
        }
        string date = Today.ToString("yyyy-MM-dd");
        // Asks the card server for the same date directly, through the player's proxy, so the deck
        // saved in gs.dat can be matched against the server's own reply and not just against
        // itself.
        string reply = await new HttpClient().GetStringAsync(player.Proxy + "/play/challenge?date=" + date);
        ChallengeInfo dealt = player.Load<GameState>("gs.dat").challengeInfo;
        Assert.Contains("\"deck\":\"" + dealt.deck + "\"", reply);
        Assert.Equal(date, dealt.dateTime.ToString("yyyy-MM-dd"));

        // Foundations topped by K♥, K♦, K♣ and Q♠, with K♠ alone in a column: the one tap below
        // plays it home and wins the deal.
        GameState won = Player.Deal(GameMode.DailyChallenge, "K1K2K3Q4", "", "", "/K4");
        // The daily deal carries the server's challenge info, so the win is recorded against
        // today's date in dr.dat.
        won.challengeInfo = dealt;
        player.Save(won);
        player.Play("tap -4.60 4.58", "wait 3", "click Canvas/GameOverPanel/ResultPanel/NewDealButton", "wait 1", "screen");
        Assert.True(player.Load<DailyRecord>("dr.dat").IsDateSolved(date));
        Assert.Equal(4L, player.Prefs()["magic_num"]);
        Assert.EndsWith("day_solved", player.Shown(DAYS + Today.Day));
        Assert.Equal("4", player.Text("Canvas/MagicButton/MagicNumText"));
    }

    // The wand moves a card to its foundation with its animation and 15 points, and uses a magic.
    [Fact]
    public void MagicWandMovesACardToAFoundationUsesOneMagicAndWithNoneLeftOpensTheStore()
    {
        var player = new Player();
        player.Play("click " + WAND, "screen", "wait 1", "screen", "pause");
        Assert.Contains("  magic_wand  ", player.Output);
        Assert.StartsWith("Themes/Halloween/cards/13_club_A #1", player.At(-4.56f, 6.91f));
        Assert.Equal("15", player.Text("Canvas/TopBar/ScoreText"));
        Assert.Equal("1", player.Text(WAND + "/MagicNumText"));
        Assert.Equal(1L, player.Prefs()["magic_num"]);

        // The first click spends the last magic, bringing the count to 0; the second, with none
        // left, opens the store instead of moving a card.
        player.Play("click " + WAND, "wait 1", "click " + WAND, "wait 1", "screen");
        Assert.Equal(0L, player.Prefs()["magic_num"]);
        Assert.NotNull(player.Shown(STORE + "/Title"));
    }

    // Sign-in once a day by the server's date (the count stays true after its fly-in), reward videos
    // (five a day), the daily challenge; with the server down, the network error dialog.
    [Fact]
    public void MagicStoreSignsInOnceADayRewardsVideosAndNeedsTheServerTime()
    {
        var player = new Player();
        player.UseAds();
        player.Play("click Canvas/TopBar/TopMagicButton", "wait 1", "click " + STORE + "/SignInButton", "wait 2", "screen", "wait 2", "screen",
            "click " + STORE + "/VideoButton", "wait 1", "click Canvas/GetMagicPanel/OkButton", "wait 2",
            "click Canvas/TopBar/TopMagicButton", "wait 1", "screen");
        Assert.Equal(1, player.Count("ad: admob reward video video_admob shown"));
        // The wand count is read from every "screen" dump in order: 4 just after sign-in, still 4
        // after its fly-in, and 5 once the video's reward is taken.
        Assert.Equal(new[] { "4", "4", "5" }, Regex.Matches(player.Output, WAND + "/MagicNumText  \"(.*)\"").Select(m => m.Groups[1].Value));
        // One of the day's five videos is used, leaving 4.
        Assert.Equal("Videos left today: 4", player.Text(STORE + "/VideoIconAndText/CanLookAdTimeText"));
        Assert.NotNull(player.Shown(STORE + "/SignedInButton"));
        Dictionary<string, object> prefs = player.Prefs();
        // Sign_In_date is kept as today's date written as the number yyyyMMdd.
        Assert.Equal((5L, 4L, long.Parse(Today.ToString("yyyyMMdd"))), ((long)prefs["magic_num"], (long)prefs["Can_Look_AD_time"], (long)prefs["Sign_In_date"]));

        // A video count of 0 stands for a day's videos used up, while the unchanged sign-in date
        // keeps the store signed in.
        prefs["Can_Look_AD_time"] = 0;
        player.SetPrefs(prefs);
        player.Play("click Canvas/TopBar/TopMagicButton", "wait 1", "screen", "click " + STORE + "/DailyChallengeButton", "wait 1", "screen");
        Assert.Contains(STORE + "/VideoUnavailableButton  [button]", player.Output);
        Assert.Contains(STORE + "/SignedInButton  [button]", player.Output);
        Assert.NotNull(player.Shown("DailyCanvas/MonthText"));

        // Without the server's time the store never opens: the network error dialog shows in its
        // place.
        player = new Player { Proxy = Player.NoServer };
        player.Play("click Canvas/TopBar/TopMagicButton", "wait 1", "screen");
        Assert.NotNull(player.Shown("Canvas/NetErrorDialog/Title"));
        Assert.Null(player.Shown(STORE + "/Title"));
    }

    // Each place that adsconfig.json turns on shows its ad: the new game (here a native one), the
    // play menu, a flip of the stock, the banner while the bar hides, the quit and the win.
    [Fact]
    public void AdsFromTheConfigShowOnWinMenuNewDealFlipsBannerAndQuit()
    {
        var player = new Player();
        player.UseAds();
        string config = File.ReadAllText(player.File("adsconfig.json"));
        // Rewrites the newgame entry so its ad becomes newgame_fb with a key_style; if the
        // fragment is not found, Replace changes nothing and the title check below fails.
        File.WriteAllText(player.File("adsconfig.json"), config.Replace("2, \"key\": \"newgame_admob\"", "1, \"key_style\": 2, \"key\": \"newgame_fb\""));
        var commands = new List<string> { "click Canvas/BottomBar/PlayButton", "click " + MENU + "/CloseButton", "click Canvas/BottomBar/PlayButton", "screen",
            "click " + MENU + "/NewButton", "wait 3", "screen", "wait 4", "click Canvas/NewGameADPanel/CloseButton" };
        commands.AddRange(Enumerable.Repeat("tap 4.56 6.91", 50));
        commands.AddRange(new[] { "wait 11", "key escape", "click Canvas/AutoCompletePanel/YesButton" });
        player.Play(commands.ToArray());
        Assert.Equal("Ad newgame_fb", player.Text("Canvas/NewGameADPanel/Title"));
        Assert.Contains("MenuAD/Title  \"Ad menu_fb\"", player.Output);
        Assert.Equal(1, player.Count("ad: admob interstitial flip_admob shown"));
        Assert.Contains("ad: admob banner banner_admob shown", player.Output);
        // IndexOf gives -1 when a line is absent, so the lower bound 0 requires the quit ad to
        // appear and the upper bound requires it before Application.Quit.
        Assert.InRange(player.Output.IndexOf("ad: audience interstitial quit_fb shown"), 0, player.Output.IndexOf("Application.Quit"));

        // K♠ and K♣ each lie alone in a column over foundations topped K♥, K♦, Q♣ and Q♠; the two
        // taps play them home and win.
        player.Save(Player.Deal(GameMode.Winning, "K1K2Q3Q4", "", "", "/K4", "/K3"));
        player.Play("tap -4.60 4.58", "tap -3.07 4.58", "wait 4");
        Assert.Equal(1, player.Count("ad: audience interstitial win_fb shown"));
    }
}
