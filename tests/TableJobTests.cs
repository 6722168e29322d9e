/*
 * The table's jobs, played through the host on deals laid down as the game's own save. Columns are
 * written "face-down/face-up" in deck notation, foundations by their top cards.
 */
using System.Collections.Generic;
using System.Linq;
using Xunit;

public class TableJobTests
{
    /// <summary>
    /// The stock sits at (4.56, 6.91), and the waste fans leftward from it at 3.00, 2.36 and 1.72
    /// on the same row.
    /// </summary>
    private const string STOCK = "tap 4.56 6.91";
    private const string OPTIONS = "click Canvas/BottomBar/OptionsButton";
    private const string CLOSE_OPTIONS = "click Canvas/OptionsPanel/DialogImage/CloseButton";
    private const string HINT = "click Canvas/BottomBar/HintButton";
    private const string UNDO = "click Canvas/BottomBar/UndoButton";
    /// <summary>
    /// Ends in "/" so child names can be appended directly.
    /// </summary>
    private const string RESULT = "Canvas/GameOverPanel/ResultPanel/";

    // Draw 1 or 3, recycling the waste, and Vegas recycling: draw 3 only, twice, shown by the slot.
    [Fact]
    public void StockDrawsAndRecyclesTheWasteWithinTheVegasLimit()
    {
        var player = new Player();
        // The stock holds A♥, 2♥ and 3♥ with draw 1; counted from the saved deal, two taps leave
        // 2♥ on top at 2.36.
        player.Save(Player.Deal(GameMode.Winning, "", "112131", "", "/K4"));
        player.Play(STOCK, STOCK, "screen");
        Assert.Contains("heart_2", player.At(2.36f, 6.91f));
        // Five taps on the three-card stock: A, 2, 3, a recycle, then A alone again, so only 1.72
        // holds a card.
        player.Play(Draw(5, "screen"));
        Assert.Contains("heart_A", player.At(1.72f, 6.91f));
        Assert.DoesNotContain("(2.36, 6.91)", player.Screen);

        player.Save(Player.Deal(GameMode.Vegas, "", "11213141", "", "/K4"));
        // With draw 3, one tap turns A♥, 2♥ and 3♥ and leaves 3♥ on top at 3.00.
        player.Play(OPTIONS, "click Canvas/OptionsPanel/DialogImage/Draw3Switch", CLOSE_OPTIONS, STOCK, "screen");
        Assert.Contains("heart_3 #2", player.At(3.00f, 6.91f));
        // Tap 1 draws three, tap 2 draws 4♥, tap 3 is the first recycle, leaving a full stock and
        // an empty waste.
        player.Play(Draw(3, "screen"));
        Assert.Contains("cardback", player.At(4.56f, 6.91f));
        Assert.DoesNotContain("(1.72, 6.91)", player.Screen);
        // Taps 3 and 6 use both recycles and tap 8 turns 4♥ again; by tap 9 the stock is empty
        // with no recycle left, so the slot shows disabled and 4♥ stays on top.
        player.Play(Draw(9, "screen"));
        Assert.Equal("slot_reuse_disabled #-1", player.At(4.56f, 6.91f));
        Assert.Contains("heart_4", player.At(3.00f, 6.91f));

        player.Play(OPTIONS, "click Canvas/OptionsPanel/DialogImage/Draw3Switch", CLOSE_OPTIONS);
        // Back on draw 1, Vegas allows no recycle at all: with an empty stock, the first tap
        // already shows the disabled slot and 2♥ stays on the waste.
        player.Save(Player.Deal(GameMode.Vegas, "", "", "1121", "/K4"));
        player.Play(STOCK, "screen");
        Assert.Equal("slot_reuse_disabled #-1", player.At(4.56f, 6.91f));
        Assert.Contains("heart_2", player.At(2.36f, 6.91f));
    }

    // A tap moves a card (foundation first), reveals and scores; a misfit stays, with the error sound.
    [Fact]
    public void TappedCardGoesToItsFoundationFirstRevealsAndScores()
    {
        var player = new Player();
        // Column 1 holds 5♦ face down under A♥; the other columns hold 2♥, 3♠ and 9♥ face up.
        player.Save(Player.Deal(GameMode.Winning, "", "", "", "52/11", "/21", "/34", "/91"));
        // The ace goes home, revealing 5♦; 2♥ follows onto it; 9♥ has no place and stays. A score
        // of 25 is two foundation moves at 10 plus the reveal at 5, the same amounts the other
        // score checks add up.
        player.Play("tap -4.60 4.24", "tap -3.07 4.58", "tap -0.02 4.58", "screen");
        Assert.Contains("heart_2 #2", player.At(-4.56f, 6.91f));
        Assert.Contains("diamond_5", player.At(-4.60f, 4.58f));
        Assert.Contains("spade_3", player.At(-1.55f, 4.58f));
        Assert.Contains("heart_9 #0", player.At(-0.02f, 4.58f));
        Assert.Equal("25", player.Text("Canvas/TopBar/ScoreText"));
        Assert.Equal(1, player.Count("audio: AudioError"));
    }

    // Drops of a run on a column and a card on a foundation; a drop on the bare table goes back.
    [Fact]
    public void DraggedCardsLandOnAColumnOrFoundation()
    {
        var player = new Player();
        // The waste holds A♦; column 1 is Q♥ and J♠ over a face-down 5♦, and columns 2 and 3 hold
        // K♠ and 3♣.
        player.Save(Player.Deal(GameMode.Winning, "", "", "12", "52/Q1J4", "/K4", "/33"));
        // The run Q♥ and J♠ goes onto K♠, A♦ goes to a foundation, and 3♣ dropped on the bare
        // table returns; 15 is the reveal of 5♦ plus the foundation move.
        player.Play("drag -4.60 4.84 -3.07 5.18", "drag 1.72 6.91 -3.02 6.91", "drag -1.55 4.58 2 0", "screen");
        Assert.Contains("heart_Q #1", player.At(-3.07f, 3.90f));
        Assert.Contains("spade_J #2", player.At(-3.07f, 3.22f));
        Assert.Contains("diamond_5", player.At(-4.60f, 4.58f));
        Assert.Contains("diamond_A", player.At(-3.02f, 6.91f));
        Assert.Contains("club_3 #0", player.At(-1.55f, 4.58f));
        Assert.Equal("15", player.Text("Canvas/TopBar/ScoreText"));
    }

    // Undo takes back a recycle, the draws and a move with its reveal and score, newest first.
    [Fact]
    public void UndoTakesBackRecycleDrawsAndMovesWithTheirScore()
    {
        var player = new Player();
        player.Save(Player.Deal(GameMode.Winning, "", "3141", "", "52/11", "/K4"));
        // The three stock taps on 3♥ and 4♥ are draw, draw, recycle, so the first undo restores 4♥
        // on the waste while the ace's 15 points stay.
        string[] play = { "tap -4.60 4.24", STOCK, STOCK, STOCK, UNDO };
        player.Play(play.Append("screen").ToArray());
        Assert.Contains("heart_4", player.At(2.36f, 6.91f));
        Assert.Equal("15", player.Text("Canvas/TopBar/ScoreText"));

        // Four undos in all: the recycle, both draws and the ace's move, bringing back the hidden
        // 5♦, a full stock, an empty foundation slot and a score of 0.
        player.Play(play.Concat(new[] { UNDO, UNDO, UNDO, "screen" }).ToArray());
        Assert.Contains("heart_A #1", player.At(-4.60f, 4.24f));
        Assert.Contains("cardback", player.At(-4.60f, 4.58f));
        Assert.Contains("cardback", player.At(4.56f, 6.91f));
        Assert.Equal("slot_foundation #-1", player.At(-4.56f, 6.91f));
        Assert.DoesNotContain("(1.72, 6.91)", player.Screen);
        Assert.Equal("0", player.Text("Canvas/TopBar/ScoreText"));
    }

    // The hint shows the move on its own after idle time unless the option is off, and on the button.
    [Fact]
    public void HintShowsTheMoveOnTheButtonAndAfterIdleTimeUnlessTurnedOff()
    {
        var player = new Player();
        player.Save(Player.Deal(GameMode.Winning, "", "", "", "52/11", "/K4"));
        // Left idle for 1.2 seconds, the game highlights the first foundation as the ace's target.
        player.Play("wait 1.2", "screen");
        Assert.StartsWith("highlight", player.At(-4.56f, 6.91f));

        player.Play(OPTIONS, "click Canvas/OptionsPanel/DialogImage/AutoHintSwitch", CLOSE_OPTIONS, "screen");
        Assert.DoesNotContain("highlight", player.Screen);
        player.Play(HINT, "wait 0.2", "screen");
        Assert.StartsWith("highlight", player.At(-4.56f, 6.91f));
        Assert.Equal(1, player.Count("audio: AudioHint"));
    }

    // Auto collect appears once all are face up, plays every card (stock too) home, and the win follows.
    [Fact]
    public void AutoCollectPlaysEveryCardToTheFoundationsOnceAllAreFaceUp()
    {
        var player = new Player();
        // Foundations are topped by the four nines and T♠ waits in the stock; every column card is
        // face up, and the tap plays T♥ home first.
        player.Save(Player.Deal(GameMode.Winning, "91929394", "T4", "", "/K1Q4J1", "/K4Q1J4T1", "/K2Q3J2T3", "/K3Q2J3T2"));
        player.Play("tap -3.07 2.54", "screen");
        Assert.NotNull(player.Shown("Canvas/AutoCollectButton"));

        // Auto collect must also take T♠ from the stock for all four foundations to end on a king.
        player.Play("tap -3.07 2.54", "click Canvas/AutoCollectButton", "wait 4", "screen");
        foreach (float x in new[] { -4.56f, -3.02f, -1.48f, 0.06f })
        {
            Assert.Contains("_K #13", player.At(x, 6.91f));
        }
        Assert.Equal(4, player.Cards.Split('\n').Length);
        Assert.Null(player.Shown("Canvas/AutoCollectButton"));
        Assert.NotNull(player.Shown(RESULT + "RetryButton"));
    }

    // Win screen (both boards), the record and top ten in gr.dat, Done (menu) and Retry (same cards).
    [Fact]
    public void WinScreenShowsTheResultKeepsTheTopTenAndOffersDoneAndRetry()
    {
        var player = new Player();
        // A score of 500 and a time of 100 seconds on a deal won with one tap of K♠.
        GameState state = Player.Deal(GameMode.Winning, "K1K2K3Q4", "", "", "/K4");
        state.score = 500;
        state.time = 100;
        player.Save(state);
        player.Save(new GameRecord
        {
            bestScore = 9000, bestTime = 200, gamesWon = 4, totalGames = 9,
            scoreRecordList = Enumerable.Range(1, 10).Select(i => new ScoreRecord(i * 900, System.DateTime.Now)).ToList(),
        }, "gr.dat");
        player.Play("tap -4.60 4.58", "wait 4", "screen");
        string board = RESULT + "NormalScoreBoard/";
        // 510 is the stored 500 plus 10 for the final foundation move, and the total 7510 adds the
        // 7000 time bonus.
        Assert.Equal("510", player.Text(board + "PointsValue"));
        Assert.Equal("7000", player.Text(board + "TimeBonusValue"));
        Assert.Equal("7510", player.Text(board + "TotalScoreValue"));
        // The old best of 9000 stays because 7510 is lower; games won goes from 4 to 5.
        Assert.Equal("9000", player.Text(board + "HighScoreValue"));
        Assert.Equal("5", player.Text(board + "GamesWonValue"));
        GameRecord record = player.Load<GameRecord>("gr.dat");
        // Of the stored scores 900 to 9000, 7510 takes its place in descending order and 900, the
        // lowest, drops out to keep ten; the time of 100 beats the best of 200.
        Assert.Equal(new[] { 9000, 8100, 7510, 7200, 6300, 5400, 4500, 3600, 2700, 1800 }, record.scoreRecordList.Select(r => r.score));
        Assert.Equal(100, record.bestTime);

        // Retry deals the same cards again, so K♠ is back in its column and the score starts at 0.
        player.Play("tap -4.60 4.58", "wait 4", "click " + RESULT + "RetryButton", "wait 2", "screen");
        Assert.Contains("spade_K #0", player.At(-4.60f, 4.58f));
        Assert.Equal("0", player.Text("Canvas/TopBar/ScoreText"));
        Assert.Null(player.Shown(RESULT + "RetryButton"));

        state.gameMode = GameMode.Vegas;
        player.Save(state);
        // In Vegas, New Deal leads to the play menu and no Retry button is offered.
        player.Play("tap -4.60 4.58", "wait 4", "click " + RESULT + "NewDealButton", "screen");
        Assert.NotNull(player.Shown("Canvas/PlayMenuPanel/MenuDialog/NewButton"));
        Assert.Null(player.Shown(RESULT + "RetryButton"));
        player.Play("tap -4.60 4.58", "wait 4", "screen");
        board = RESULT + "VegasScoreBoard/";
        // All 52 cards end on the foundations: 52 at 5 each less the 52 stake gives 208. 1:40 is
        // the 100 seconds.
        Assert.Equal("208", player.Text(board + "ScoreValue"));
        Assert.Equal("1", player.Text(board + "MovesValue"));
        Assert.Equal("1:40", player.Text(board + "BestTimeValue"));
    }

    // No moves: the first hint only shakes the magic button, the next opens the lose dialog's choices;
    // in QUICK mode a new deal is another QUICK deal, a winnable one.
    [Fact]
    public void NoMovesLeftShakesTheMagicButtonThenOffersMagicNewDealOrReplay()
    {
        var player = new Player();
        // A QUICK deal in which nearly every card lies face down; the tap at 1.51 puts Q♠ onto K♥,
        // after which no move is left.
        player.Save(Player.Deal(GameMode.Quick, "", "", "", "1131415161718191T1J1Q1/22", "1232425262728292T2J2Q2K2/23",
            "1333435363738393T3J3Q3K3/24", "1434445464748494T4J4K4/21", "/Q4", "/K1"));
        string[] lose = { "tap 1.51 4.58", HINT, HINT };
        player.Play("tap 1.51 4.58", HINT, "screen");
        Assert.Null(player.Shown("Canvas/LoseDialogPanel/Message"));

        player.Play(lose.Append("screen").ToArray());
        Assert.Equal("No more moves. Use a magic wand, start a new deal or replay this one?", player.Text("Canvas/LoseDialogPanel/Message"));
        Assert.Equal("New Deal", player.Text("Canvas/LoseDialogPanel/YesButton/Label"));
        Assert.Equal("Replay", player.Text("Canvas/LoseDialogPanel/NoButton/Label"));
        Assert.Equal("Continue", player.Text("Canvas/LoseDialogPanel/MagicButton/Label"));

        // The wand brings a hidden A♥ to the first foundation and leaves one magic.
        player.Play(lose.Concat(new[] { "click Canvas/LoseDialogPanel/MagicButton", "wait 2", "screen" }).ToArray());
        Assert.Null(player.Shown("Canvas/LoseDialogPanel/Message"));
        Assert.Contains("heart_A", player.At(-4.56f, 6.91f));
        Assert.Equal("1", player.Text("Canvas/MagicButton/MagicNumText"));

        player.Play(lose.Concat(new[] { "click Canvas/LoseDialogPanel/NoButton", "wait 2", "screen" }).ToArray());
        Assert.Contains("heart_A #0", player.At(-4.60f, 4.58f));
        Assert.Equal("0", player.Text("Canvas/TopBar/ScoreText"));
        string replayed = player.Cards;

        // Another QUICK deal: 28 face-up cards off the top row, one per tableau place (1 + 2 + … +
        // 7), and a deal the strategy plays to a win.
        player.Play(lose.Concat(new[] { "click Canvas/LoseDialogPanel/YesButton", "wait 2", "screen", "pause" }).ToArray());
        Assert.Null(player.Shown("Canvas/LoseDialogPanel/Message"));
        Assert.NotEqual(replayed, player.Cards);
        Assert.Equal("0:00", player.Text("Canvas/TopBar/TimeText"));
        Assert.Equal("QUICK", player.Text("Canvas/GameModePanel/GameModeText"));
        Assert.Equal(28, player.Cards.Split('\n').Count(l => !l.Contains(", 6.91)") && !l.Contains("cardback")));
        Assert.True(GameModeStrategy.PlayToWin(player.Load<GameState>("gs.dat").cards));
    }

    /// <summary>
    /// Taps the stock the given number of times, then runs the commands in then, such as a screen
    /// dump.
    /// </summary>
    private static string[] Draw(int times, params string[] then)
    {
        return Enumerable.Repeat(STOCK, times).Concat(then).ToArray();
    }
}
