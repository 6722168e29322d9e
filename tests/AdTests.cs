/*
 * The ad rules: which configs adsconfig.json turns on, the ceiling ad's levels, and the order in
 * which interstitials and reward videos load, through the ad SDK stand-ins (they answer a frame
 * later).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using IxriTra;
using UnityEngine;
using Xunit;

[Collection("Game state")]
public class AdTests : IDisposable
{
    private readonly List<string> log = new List<string>();
    private readonly GameObject impression = new GameObject("Impression");

    public AdTests()
    {
        Application.logMessageReceived += Log;
    }

    public void Dispose()
    {
        Application.logMessageReceived -= Log;
    }

    private void Log(string text, string stack, LogType type)
    {
        log.Add(text);
    }

    private static ADConfig Config(int loadType, string ads)
    {
        return JsonUtility.FromJson<ADConfig>(Json("{ enable: 1, load_type: " + loadType + ", ads: [" + ads + "] }"));
    }

    /// <summary>JSON written short: keys unquoted, strings in single quotes.</summary>
    private static string Json(string text)
    {
        return Regex.Replace(text, @"(\w+):", "\"$1\":").Replace('\'', '"');
    }

    private int Requests(string key)
    {
        return log.Count(l => l.StartsWith("analytics: ") && l.EndsWith(" " + key + " request"));
    }

    // Ads need adsconfig.json with a "launch" entry, and each place its own enabled entry; a launch
    // entry turned off gives no launch ad.
    [Fact]
    public void AdConfigsNeedTheFileTheLaunchEntryAndEnable()
    {
        string path = Path.Combine(Application.persistentDataPath, "adsconfig.json");
        File.Delete(path);
        Assert.Null(ADControl.NewGameADConfig());

        string ads = "new_game: { enable: 1, ads: [ { ad_network: 2, key: 'newgame_admob', priority: 1 } ] }, "
            + "play_menu: { enable: 0, ads: [ { ad_network: 1, key: 'menu_fb', priority: 1 } ] }, "
            + "magic_video: { enable: 1, ads: [ { ad_network: 2, key: 'video_admob', priority: 1 } ] }";
        File.WriteAllText(path, Json("{ " + ads + " }"));
        Assert.Null(ADControl.NewGameADConfig());
        Assert.Equal("video_admob", ADControl.MagicRewardADConfig().ads[0].key);

        File.WriteAllText(path, Json("{ launch: { enable: 1, ads: [] }, " + ads + " }"));
        Assert.Equal("newgame_admob", ADControl.NewGameADConfig().ads[0].key);
        Assert.Null(ADControl.PlayMenuKey());
        UserActiveInfo.Launch();
        UserActiveInfo.Launch();
        File.WriteAllText(path, Json("{ launch: { enable: 0, ads: [ { ad_network: 1, key: 'launch_fb', priority: 1 } ] } }"));
        Assert.Null(ADControl.LaunchADConfig());

        File.WriteAllText(path, "{ launch: ");
        Assert.Null(ADControl.NewGameADConfig());
        Assert.Null(ADControl.MagicRewardADConfig());
        File.Delete(path);
    }

    // Without a fill, the ceiling loads each level's first ad (a level with none gives none); after
    // one, the levels around the highest filled level; a new number of levels starts over.
    [Fact]
    public void CeilingLoadsTheLevelsAroundTheHighestFill()
    {
        ADConfig Ceiling(string levels)
        {
            return CeilingADStrategy.GetCeilingADConfig(JsonUtility.FromJson<ADConfigs>(Json("{ " + levels + " }")));
        }
        string Keys(string levels)
        {
            ADConfig config = Ceiling(levels);
            Assert.Equal(config.ads.Length, config.load_type);
            Assert.Equal(Enumerable.Range(1, config.ads.Length), config.ads.Select(a => a.priority));
            return string.Join(" ", config.ads.Select(a => a.key));
        }
        string three = "ceiling_1: { ads: [ { key: 'a1' }, { key: 'a2' } ] }, ceiling_2: { ads: [ { key: 'b1' }, { key: 'b2' } ] }, "
            + "ceiling_3: { ads: [ { key: 'c1' }, { key: 'c2' }, { key: 'c3' } ] }";

        Assert.Equal("x", Ceiling("ceiling: { ads: [ { key: 'x' } ] }, " + three).ads.Single().key);
        Keys(three);
        CeilingADStrategy.UpdateLastHighestFillAD(null);
        Assert.Equal("a1 b1 c1", Keys(three));
        CeilingADStrategy.UpdateLastHighestFillAD("b2");
        Assert.Equal("a2 b1 b2 c1", Keys(three));
        CeilingADStrategy.UpdateLastHighestFillAD("c1");
        Assert.Matches("^a2 b2 c1 c[23]$", Keys(three));
        Assert.Equal(2, PlayerPrefs.GetInt("ceiling_max_lvl_idx"));
        Assert.Equal("a1 b1", Keys(three.Substring(0, three.IndexOf(", ceiling_3"))));
        Assert.Equal("a1 c1", Keys(three.Replace("{ key: 'b1' }, { key: 'b2' }", "")));
    }

    // Sequence loads one ad at a time by priority; concurrency loads all at once and reports the
    // first by priority. One asked to show on load shows then, not on its next load.
    [Fact]
    public void InterstitialsLoadInSequenceOrAllAtOnceByPriority()
    {
        string ads = "{ ad_network: 1, key: 'fb', priority: 2 }, { ad_network: 2, key: 'admob', priority: 1 }";
        foreach (ADLoadType type in new[] { ADLoadType.Sequence, ADLoadType.Concurrency })
        {
            log.Clear();
            var ad = new MultiInterstitialAD(Config((int)type, ads));
            var loaded = new List<string>();
            ad.OnADLoaded = a => loaded.Add(a.ADKey);
            ad.LoadAD(impression);
            Assert.Equal((1, type == ADLoadType.Sequence ? 0 : 1), (Requests("admob"), Requests("fb")));
            Assert.False(ad.IsValid());
            Engine.Frame();
            Assert.Equal(new[] { "admob" }, loaded);
            Assert.True(ad.ShowAD());
            Assert.Contains("ad: admob interstitial admob shown", log);
        }

        var single = new InterstitialAD(2, "once");
        single.LoadAD(impression, null);
        single.ShowOnLoaded();
        Engine.Frame();
        single.LoadAD(impression, null);
        Engine.Frame();
        Assert.Equal(1, log.Count(l => l == "ad: admob interstitial once shown"));
    }

    // The cache keeps the first load_type ads by priority and hands them out in that order, once;
    // the win cache that Awake adds beside it loads a native ad's icon and cover too.
    [Fact]
    public void CachedInterstitialsComeOutByPriority()
    {
        var cache = impression.AddComponent<CachableInterstitialAD>();
        ADConfig config = Config(2, "{ ad_network: 2, key: 'c', priority: 3 }, { ad_network: 1, key: 'a', priority: 1 }, { ad_network: 2, key: 'b', priority: 2 }");
        cache.LoadAD(config, impression);
        Engine.Frame();
        cache.LoadAD(config, impression);
        Assert.Equal((1, 1, 1), (Requests("a"), Requests("b"), Requests("c")));
        Assert.Equal("a", cache.GetADToShow().ADKey);
        Assert.Equal("b", cache.GetADToShow().ADKey);
        Assert.Null(cache.GetADToShow());

        CachableInterstitialAD.win.LoadAD(Config(1, "{ ad_network: 1, key: 'w', priority: 1, key_style: 2 }"), impression);
        Engine.Frame();
        Engine.Frame();
        NativeAD native = CachableInterstitialAD.win.GetADToShow().FBNativeAD;
        Assert.Equal(("icon:w", "cover:w"), (native.IconImage().name, native.CoverImage().name));
    }

    // A reward video tries the networks by priority, skips an unknown one, and fails when none is left.
    [Fact]
    public void RewardVideoLoadsTheNextNetworkByPriority()
    {
        int loaded = 0, failed = 0, rewarded = 0;
        RewardVideoAD.OnADLoaded = () => loaded++;
        RewardVideoAD.OnADFailedToLoad = () => failed++;
        RewardVideoAD.OnADRewarded = () => rewarded++;
        RewardVideoAD.LoadVideoAD(Config(0, "{ ad_network: 2, key: 'admob', priority: 3 }, { ad_network: 3, key: 'x', priority: 1 }, { ad_network: 1, key: 'fb', priority: 2 }"), impression);
        Engine.Frame();
        Assert.Equal((1, 0, 1, 0), (Requests("fb"), Requests("admob"), loaded, failed));
        RewardVideoAD.ShowVideoAD();
        Engine.Frame();
        Assert.Equal(1, rewarded);

        RewardVideoAD.LoadVideoAD(Config(0, "{ ad_network: 3, key: 'x', priority: 1 }"), impression);
        RewardVideoAD.LoadVideoAD(null, impression);
        Assert.Equal((1, 2), (loaded, failed));
        RewardVideoAD.OnADLoaded = RewardVideoAD.OnADFailedToLoad = RewardVideoAD.OnADRewarded = null;
    }
}
