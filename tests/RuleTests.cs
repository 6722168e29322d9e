/*
 * The rules, branches and error paths that the jobs rest on, through the game's own classes in
 * this process. Every test that touches the data folder or the game's static state is in the
 * "Game state" collection, which runs one test at a time in a data folder of its own.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using IxriTra;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

[CollectionDefinition("Game state", DisableParallelization = true)]
public class GameStateCollection
{
    /// <summary>The proxy that WWW's requests go through: the card server, or none listening.</summary>
    public static readonly WebProxy Proxy = new WebProxy();

    [ModuleInitializer]
    internal static void UseOwnDataFolder()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("cardgame-rules").FullName);
        HttpClient.DefaultProxy = Proxy;
    }
}

public class Runner : MonoBehaviour
{
}

[Collection("Game state")]
public class RuleTests
{
    // An unknown key gives the key back; a missing language file keeps the language loaded before.
    [Fact]
    public void LanguageFallsBackToTheKeyAndKeepsTheLastLanguage()
    {
        LanguageManager language = LanguageManager.Instance;
        language.LoadLanguage("fr");
        Assert.Equal("Erreur réseau", language.Get("net_error"));
        language.LoadLanguage("xx");
        Assert.Equal("Erreur réseau", language.Get("net_error"));
        Assert.Equal("no_such_key", language.Get("no_such_key"));
        language.LoadLanguage(LanguageManager.GetLanguage());
    }

    // Server down, or a web page in its place: every call still answers its callback, with no
    // data, and nothing throws.
    [Fact]
    public void HttpCallsAnswerWithoutDataWhenTheServerIsDownOrAnswersAPage()
    {
        var page = new TcpListener(IPAddress.Loopback, 0);
        page.Start();
        _ = AnswerWithAPage(page);
        foreach (string proxy in new[] { Player.NoServer, "http://127.0.0.1:" + ((IPEndPoint)page.LocalEndpoint).Port })
        {
            GameStateCollection.Proxy.Address = new Uri(proxy);
            var errors = new List<string>();
            Application.LogCallback log = (text, stack, type) => { if (type == LogType.Exception) errors.Add(text); };
            Application.logMessageReceived += log;
            var answers = new List<object>();
            Runner runner = new GameObject("http").AddComponent<Runner>();
            runner.StartCoroutine(HTTPClient.Timestamp(m => answers.Add(m?.data)));
            runner.StartCoroutine(HTTPClient.Challenge("2024-03-05", m => answers.Add(m?.data)));
            runner.StartCoroutine(HTTPClient.GetTheme(m => answers.Add(m?.data)));
            runner.StartCoroutine(HTTPClient.Flag("halloween", m => answers.Add(m?.data)));
            Engine.Frame();
            Application.logMessageReceived -= log;
            Assert.Equal(4, answers.Count);
            Assert.All(answers, Assert.Null);
            Assert.Empty(errors);
        }
        page.Stop();
    }

    private static async Task AnswerWithAPage(TcpListener listener)
    {
        string page = "<html>Sign in first.</html>";
        byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Type: text/html\r\nContent-Length: " + page.Length + "\r\nConnection: close\r\n\r\n" + page);
        while (true)
        {
            using (TcpClient client = await listener.AcceptTcpClientAsync())
            {
                NetworkStream stream = client.GetStream();
                await stream.ReadAsync(new byte[4096]);
                await stream.WriteAsync(answer);
            }
        }
    }

    // The gift bubble glides back after a drag; caught again mid-glide, it still comes back
    // to where it rests.
    [Fact]
    public void DraggedBubbleComesBackToWhereItRestsWhenCaughtMidGlide()
    {
        LoadMainScene();
        Engine.Frame();
        Transform bubble = GameObject.Find("TopBar/GiftBubble").transform;
        Vector3 rest = bubble.position;
        void Press(Vector3 world, bool pressed, int frames = 1)
        {
            for (int i = 0; i < frames; i++)
            {
                Input.Feed(Camera.main.WorldToScreenPoint(world), pressed);
                Engine.Frame();
            }
        }
        Press(rest, true);
        Press(new Vector3(0, 0), true);
        Press(new Vector3(0, 0), false, 4);
        Assert.InRange(bubble.position.y, 0.1f, rest.y - 0.1f);
        Press(bubble.position, true);
        Press(new Vector3(2, -3), true);
        Press(new Vector3(2, -3), false, 30);
        Assert.Equal(rest, bubble.position);
        UnloadMainScene();
    }

    // Opening the magic store shows the loading panel, and its spinner turns, until the server's time
    // comes on a later frame; then the network error dialog, or with the server up the store.
    [Fact]
    public void MagicStoreShowsTheLoadingPanelUntilTheServersTimeComes()
    {
        LoadMainScene();
        for (int i = 0; i < 150; i++)
        {
            Engine.Frame();
        }
        LevelController level = LevelController.level.GetComponent<LevelController>();
        Transform spinner = level.loadingPanel.GetComponent<Loading>().rotateObject.transform;
        foreach (string proxy in new[] { Player.NoServer, new Player().Proxy })
        {
            GameStateCollection.Proxy.Address = new Uri(proxy);
            level.OpenMagicStore();
            Assert.True(level.loadingPanel.activeSelf);
            Engine.Frame();
            Assert.NotEqual(0, spinner.eulerAngles.z);
            Assert.False(level.loadingPanel.activeSelf);
            Assert.NotNull(GameObject.Find(proxy == Player.NoServer ? "Canvas/NetErrorDialog" : "Canvas/MagicStorePanel"));
        }
        UnloadMainScene();
    }

    /// <summary>The main scene, built in this process as the host builds it.</summary>
    private static void LoadMainScene()
    {
        SceneManager.RegisterScene("Main", MainScene.Build);
        SceneManager.LoadScene("Main");
    }

    /// <summary>Unloads the main scene and drops the reward-video handlers its Magic set, which the ad tests don't expect.</summary>
    private static void UnloadMainScene()
    {
        SceneManager.UnloadSceneAsync("Main");
        Engine.Frame();
        RewardVideoAD.OnADLoaded = RewardVideoAD.OnADFailedToLoad = RewardVideoAD.OnADClosed = RewardVideoAD.OnADRewarded = null;
    }

    // The theme list and a flag's hidden themes from the card server fill the game's models
    // (the time and the daily deal are read by the magic store's and the daily challenge's jobs).
    [Fact]
    public void ThemeAndFlagCallsReadTheCardServersAnswers()
    {
        GameStateCollection.Proxy.Address = new Uri(new Player().Proxy);
        Runner runner = new GameObject("http").AddComponent<Runner>();
        ThemeModel themes = null;
        FlagModel flag = null;
        runner.StartCoroutine(HTTPClient.GetTheme(m => themes = m));
        runner.StartCoroutine(HTTPClient.Flag("classic", m => flag = m));
        Engine.Frame();

        Assert.Equal(0, themes.code);
        Assert.Equal("Halloween themes/Halloween/thumbnail.png themes/Halloween/theme.zip", string.Join(" ", themes.data.themes[1].id, themes.data.themes[1].thumbnail, themes.data.themes[1].link));
        Assert.Equal("classic", flag.data.id);
        Assert.Equal("Default themes/Default/background_green.png", flag.data.themes[0].id + " " + flag.data.themes[0].background);
    }

    // The card sheet is cut into 52 sprites over frames, indexed as GetCardIndex says.
    [Fact]
    public void CardSheetSplitsIntoFiftyTwoSpritesInCardIndexOrder()
    {
        ThemeJobWorker worker = new GameObject("worker").AddComponent<ThemeJobWorker>();
        var sheet = new Texture2D(1872, 872);
        List<Sprite> faces = null;
        ThemeJobWorker.Instance.SplitCardfacesAsync(sheet, s => faces = s);
        Assert.Same(worker, ThemeJobWorker.Instance);
        Assert.Null(faces);
        for (int i = 0; i < 4; i++)
        {
            Engine.Frame();
        }

        Assert.Equal(52, faces.Count);
        CardSuit[] rowsFromTop = { CardSuit.Spade, CardSuit.Club, CardSuit.Diamond, CardSuit.Heart };
        for (int row = 0; row < 4; row++)
        {
            for (int value = 1; value <= 13; value++)
            {
                Sprite face = faces[ThemeJobWorker.GetCardIndex(new Card(rowsFromTop[row], value, true))];
                Assert.Equal(new Rect((value - 1) * 144, (3 - row) * 218, 144, 218), face.rect);
                Assert.Same(sheet, face.texture);
            }
        }
    }

    // Compressed text comes back whole, behind a header with its UTF-8 length.
    [Fact]
    public void CompressedTextRoundTripsBehindItsLengthHeader()
    {
        string text = "Solitaire ♠♥♦♣ " + string.Concat(Enumerable.Repeat("K4Q1J4T1", 100));
        byte[] packed = Convert.FromBase64String(StringCompressUtil.Compress(text));
        Assert.Equal(Encoding.UTF8.GetByteCount(text), BitConverter.ToInt32(packed, 0));
        Assert.True(packed.Length < text.Length / 4);
        Assert.Equal(text, StringCompressUtil.Decompress(Convert.ToBase64String(packed)));
    }

    // Choosing the theme in use changes nothing; another one loads its own card faces.
    [Fact]
    public void ChangeThemeLoadsOnlyAnotherTheme()
    {
        ThemeManager themes = ThemeManager.Instance;
        Assert.False(themes.ChangeTheme(1));
        Assert.True(themes.ChangeTheme(0));
        Assert.Equal("Themes/Default/cards/39_heart_A", themes.GetCardSprite(new Card(CardSuit.Heart, 1, true)).name);
        Assert.False(themes.ChangeTheme(0));
        Assert.True(themes.ChangeTheme(1));
    }
}
