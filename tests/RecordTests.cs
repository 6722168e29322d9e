/*
 * What the game keeps: its files (options, records, session, saved game, daily record) and the
 * win screen's record keeping. The first-launch deck and the Vegas score are played in the host.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[Collection("Game state")]
public class RecordTests
{
    private static string DataFile(string name)
    {
        return Path.Combine(Application.persistentDataPath, name);
    }

    private static string Piles(GameState s)
    {
        return string.Join("/", s.tableauStacks.Concat(new[] { s.stockCards, s.wasteCards }).Concat(s.foundationStacks.Select(f => f.ToList()))
            .Select(p => string.Concat(p.Select(c => $"{c.suit}{c.value}{c.revealed}"))));
    }

    // A saved game keeps its undo stack and daily challenge, and saving none deletes it; the daily
    // record comes back; an old record gets its missing counters.
    [Fact]
    public void SavedFilesLoadAsTheyWereSaved()
    {
        GameState state = GameModeStrategy.GenerateQuickModeGameState(Card.RandomCards());
        state.actions.Push(new CardAction(CardPlaceType.Waste, new CardIndex(4, 0), CardPlaceType.Tableau, new CardIndex(2, 6)));
        state.challengeInfo = new ChallengeInfo { deck = "K4", id = 20240305, dateTime = new DateTime(2024, 3, 5) };
        GameState.SaveGameState(state);
        GameState loaded = GameState.LoadState();
        Assert.Equal(Piles(state), Piles(loaded));
        Assert.Equal(6, loaded.actions.Peek().targetIndex.col);
        Assert.Equal(20240305, loaded.challengeInfo.id);
        GameState.SaveGameState(null);
        Assert.False(File.Exists(DataFile("gs.dat")));

        DailyRecord.instance = new DailyRecord();
        DailyRecord.instance.SetDateSolved("2024-03-05", new LocalDailyRecord { score = 650, moves = 88 });
        DailyRecord.Save();
        Assert.Equal(650, DailyRecord.LoadRecord().records["2024-03-05"].score);

        GameRecord.record = new GameRecord { gamesWon = 7, bestScore = 900 };
        GameRecord.SaveRecord();
        GameRecord old = GameRecord.LoadRecord();
        Assert.Equal((900, 7, 7, 7), (old.bestScore, old.totalGames, old.gamesWonTrue, old.totalGamesTrue));
        GameRecord.record = new GameRecord { gamesWon = 7, totalGames = 9, gamesWonTrue = 3, totalGamesTrue = 4 };
        GameRecord.SaveRecord();
        GameRecord kept = GameRecord.LoadRecord();
        Assert.Equal((7, 9, 3, 4), (kept.gamesWon, kept.totalGames, kept.gamesWonTrue, kept.totalGamesTrue));
    }

    // A missing or unreadable file gives defaults (options, records) or nothing (session, game).
    [Fact]
    public void MissingOrCorruptFilesGiveDefaultsOrNothing()
    {
        foreach (bool corrupt in new[] { false, true })
        {
            foreach (string name in new[] { "go.dat", "gr.dat", "ses.dat", "gs.dat", "dr.dat" })
            {
                File.Delete(DataFile(name));
                if (corrupt)
                {
                    File.WriteAllText(DataFile(name), "not a saved game");
                }
            }
            GameOptions options = GameOptions.LoadOptions();
            Assert.True(!options.draw3 && options.IsStandardScore() && options.scoreAnimationOff);
            GameRecord record = GameRecord.LoadRecord();
            Assert.True(record.gamesWon == 0 && record.scoreRecordList == null);
            Assert.Null(GameSession.LoadLastSession());
            Assert.Null(GameState.LoadState());
            Assert.Empty(DailyRecord.LoadRecord().records);
        }
    }

    // The first win sets the best time, every win may lower it, a Vegas win also the Vegas best
    // time; the counters count every win.
    [Fact]
    public void WinsKeepTheBestTimesAndCountTheGames()
    {
        GameRecord.record = new GameRecord();
        var screen = new GameObject("GameOver").AddComponent<GameOverScript>();
        var texts = new Dictionary<string, Text>();
        foreach (var field in typeof(GameOverScript).GetFields().Where(f => f.FieldType == typeof(Text)))
        {
            field.SetValue(screen, texts[field.Name] = new GameObject(field.Name).AddComponent<Text>());
        }
        screen.vegasScoreBoard = new GameObject("Vegas");
        screen.normalScoreBoard = new GameObject("Normal");

        screen.SendMessage("SetResult", new GameResult(500, 183.7f, 90, 200, false));
        Assert.Equal((183, 0), (GameRecord.record.bestTime, GameRecord.record.vegasBestTime));
        screen.SendMessage("SetResult", new GameResult(40, 125f, 80, 30, true));
        screen.SendMessage("SetResult", new GameResult(10, 300f, 70, 0, true));
        Assert.Equal("10 5:00 70 2:05 3", string.Join(" ", new[] { "vegasScoreValue", "vegasTimeValue", "vegasMovesValue", "vegasBestTimeValue", "vegasGamesWonValue" }.Select(n => texts[n].text)));
        GameRecord saved = GameRecord.LoadRecord();
        Assert.Equal((700, 125, 125), (saved.bestScore, saved.bestTime, saved.vegasBestTime));
        Assert.Equal((3, 3, 3, 3), (saved.gamesWon, saved.totalGames, saved.gamesWonTrue, saved.totalGamesTrue));
        Assert.Equal(new[] { 700, 70, 10 }, saved.scoreRecordList.Select(r => r.score));
    }
}

public class PlayedRecordTests
{
    // The first launch deals the tutorial deck: 52 different cards.
    [Fact]
    public void FirstLaunchDeckHoldsEveryCardOnce()
    {
        var player = new Player();
        player.Play("pause");
        List<Card> cards = player.Load<GameState>("gs.dat").cards;
        Assert.Equal(52, cards.Select(c => (c.suit, c.value)).Distinct().Count());
        Assert.All(cards, c => Assert.InRange(c.value, 1, 13));
    }

    // In Vegas the score shows the -52 stake and 5 for each card on a foundation.
    [Fact]
    public void VegasScoreShowsTheStakeAndFivePerFoundationCard()
    {
        var player = new Player();
        Directory.CreateDirectory(Path.GetDirectoryName(player.File("go.dat")));
        using (FileStream file = File.Create(player.File("go.dat")))
        {
            new BinaryFormatter().Serialize(file, new GameOptions { scoreType = 1 });
        }
        player.Play("tap -0.02 3.56", "screen");
        Assert.Equal("-47", player.Text("Canvas/TopBar/ScoreText"));
    }
}
