/*
 * Plays the game as a player would: the host example in a process of its own, with its own data
 * folder and device language, the card server stand-in on loopback (started once for the whole
 * run), typed commands, and what the program printed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Xunit;

public sealed class Player
{
    private static readonly Lazy<string> Server = new Lazy<string>(StartServer);

    public readonly string DataDir = Directory.CreateTempSubdirectory("cardgame-test").FullName;
    public string Proxy = Server.Value;
    public string Language = "en_US.UTF-8";
    public string ScreenSize = "1080x1920";
    public string Output;

    /// <summary>A proxy on a closed loopback port: the card server is down.</summary>
    public const string NoServer = "http://127.0.0.1:9";

    public string Play(params string[] commands)
    {
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "Host.dll"))
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
        };
        start.Environment["XDG_DATA_HOME"] = DataDir;
        start.Environment["http_proxy"] = Proxy;
        start.Environment["LANG"] = Language;
        start.Environment["SCREEN_SIZE"] = ScreenSize;
        using (Process host = Process.Start(start))
        {
            var error = host.StandardError.ReadToEndAsync();
            host.StandardInput.Write(string.Join("\n", commands.Append("quit")) + "\n");
            host.StandardInput.Close();
            Output = host.StandardOutput.ReadToEnd();
            Assert.True(host.WaitForExit(120000), "the game did not end");
            Assert.True(error.Result.Length == 0, error.Result);
        }
        return Output;
    }

    /// <summary>What the last `screen` command printed.</summary>
    public string Screen
    {
        get
        {
            string[] lines = Output.Split('\n');
            int at = Array.FindLastIndex(lines, l => l == "> screen");
            return string.Join("\n", lines.Skip(at + 1).TakeWhile(l => !l.StartsWith("> ")));
        }
    }

    /// <summary>What each `screen` command printed, in order.</summary>
    public string[] Screens
    {
        get { return Output.Split("> screen\n").Skip(1).Select(s => s.Split("\n> ")[0]).ToArray(); }
    }

    /// <summary>The cards on the table as the last `screen` showed them.</summary>
    public string Cards
    {
        get { return string.Join("\n", Screen.Split('\n').Where(l => l.Contains("/card"))); }
    }

    /// <summary>The screen's line for an object path, or null when it does not show.</summary>
    public string Shown(string path)
    {
        return Screen.Split('\n').FirstOrDefault(l => l.TrimStart().StartsWith(path + "  ") || l.Trim() == path);
    }

    /// <summary>The text an object shows.</summary>
    public string Text(string path)
    {
        string line = Shown(path);
        Assert.True(line != null, path + " does not show on:\n" + Screen);
        return Regex.Match(line, "\"(.*)\"").Groups[1].Value;
    }

    /// <summary>The top sprite of the table at a place, as "name #order".</summary>
    public string At(float x, float y)
    {
        string line = Screen.Split('\n').FirstOrDefault(l => l.Contains(string.Format("  ({0:F2}, {1:F2})  ", x, y)));
        Assert.True(line != null, "nothing at " + x + ", " + y + " on:\n" + Screen);
        return Regex.Replace(line.Trim(), "  \\(.*?\\)  ", " ");
    }

    public int Count(string text)
    {
        return Regex.Matches(Output, Regex.Escape(text)).Count;
    }

    public string File(string name)
    {
        return Path.Combine(DataDir, "cardgame", name);
    }

    /// <summary>Keeps a game file as the game saves it: by default a deal, which the next start resumes.</summary>
    public void Save(object value, string name = "gs.dat")
    {
        Directory.CreateDirectory(Path.GetDirectoryName(File(name)));
        using (FileStream stream = System.IO.File.Create(File(name)))
        {
            new BinaryFormatter().Serialize(stream, value);
        }
    }

    /// <summary>
    /// A deal to lay down with Save: foundations by their top cards, stock and waste, and columns as
    /// "face-down/face-up", all in deck notation (rank 1-9, T, J, Q, K, then suit 1-4).
    /// </summary>
    public static GameState Deal(GameMode mode, string foundations, string stock, string waste, params string[] columns)
    {
        var state = new GameState
        {
            gameMode = mode, actions = new Stack<CardAction>(), cards = new List<Card>(),
            tableauStacks = new List<Card>[7], foundationStacks = new Stack<Card>[4],
        };
        for (int i = 0; i < 7; i++)
        {
            string[] pile = (i < columns.Length ? columns[i] : "/").Split('/');
            state.tableauStacks[i] = Pile(state, pile[0], false).Concat(Pile(state, pile[1], true)).ToList();
        }
        state.stockCards = Pile(state, stock, false);
        state.wasteCards = Pile(state, waste, true);
        List<Card> tops = Card.GetCardsFromDeck(foundations);
        for (int i = 0; i < 4; i++)
        {
            state.foundationStacks[i] = new Stack<Card>();
            for (int value = 1; i < tops.Count && value <= tops[i].value; value++)
            {
                var card = new Card(tops[i].suit, value, true);
                state.foundationStacks[i].Push(card);
                state.cards.Add(card);
            }
        }
        return state;
    }

    private static List<Card> Pile(GameState state, string deck, bool faceUp)
    {
        List<Card> cards = Card.GetCardsFromDeck(deck);
        cards.ForEach(c => c.revealed = faceUp);
        state.cards.AddRange(cards);
        return cards;
    }


    public T Load<T>(string name)
    {
        using (FileStream stream = System.IO.File.OpenRead(File(name)))
        {
            return (T)new BinaryFormatter().Deserialize(stream);
        }
    }

    public Dictionary<string, object> Prefs()
    {
        return JsonConvert.DeserializeObject<Dictionary<string, object>>(System.IO.File.ReadAllText(File("playerprefs.json")));
    }

    public void SetPrefs(Dictionary<string, object> prefs)
    {
        Directory.CreateDirectory(Path.GetDirectoryName(File("playerprefs.json")));
        System.IO.File.WriteAllText(File("playerprefs.json"), JsonConvert.SerializeObject(prefs));
    }

    /// <summary>Turns ads on with the README's example adsconfig.json.</summary>
    public void UseAds()
    {
        Directory.CreateDirectory(Path.GetDirectoryName(File("adsconfig.json")));
        System.IO.File.WriteAllText(File("adsconfig.json"), """
        {
          "launch":      { "enable": 1, "ads": [ { "ad_network": 1, "key": "launch_fb", "priority": 1 } ] },
          "new_game":    { "enable": 1, "load_type": 1, "ads": [ { "ad_network": 2, "key": "newgame_admob", "priority": 1 } ] },
          "game_win":    { "enable": 1, "load_type": 1, "ads": [ { "ad_network": 1, "key": "win_fb", "priority": 1 } ] },
          "play_banner": { "enable": 1, "display_interval": 60, "ads": [ { "ad_network": 2, "key": "banner_admob", "priority": 1, "key_style": 1 } ] },
          "play_menu":   { "enable": 1, "ads": [ { "ad_network": 1, "key": "menu_fb", "priority": 1 } ] },
          "flip_card":   { "enable": 1, "load_type": 2, "ads": [ { "ad_network": 2, "key": "flip_admob", "priority": 1 } ] },
          "quit_game":   { "enable": 1, "ads": [ { "ad_network": 1, "key": "quit_fb", "priority": 1 } ] },
          "magic_video": { "enable": 1, "ads": [ { "ad_network": 2, "key": "video_admob", "priority": 1 }, { "ad_network": 1, "key": "video_fb", "priority": 2 } ] }
        }
        """);
    }

    private static string StartServer()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        string url = "http://127.0.0.1:" + port;
        var start = new ProcessStartInfo("dotnet", Path.Combine(AppContext.BaseDirectory, "CardServer.dll") + " --urls " + url)
        {
            RedirectStandardOutput = true,
        };
        Process server = Process.Start(start);
        AppDomain.CurrentDomain.ProcessExit += (s, e) => server.Kill();
        for (int i = 0; i < 200 && !server.HasExited; i++)
        {
            try
            {
                using (new TcpClient("127.0.0.1", port))
                {
                    return url;
                }
            }
            catch (SocketException)
            {
                System.Threading.Thread.Sleep(100);
            }
        }
        throw new InvalidOperationException("the card server did not start: " + server.StandardOutput.ReadToEnd());
    }
}
