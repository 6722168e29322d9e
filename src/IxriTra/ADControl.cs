/*
 * Reads the ad placement settings from adsconfig.json under the app's persistent data path and
 * gives each screen its placement's ADConfig or a single key. Almost every getter goes through
 * IsConfigLoaded, which rereads the file on each call and overwrites the shared static configs, so
 * changes to the file apply on the next query. A placement is returned only when it is present,
 * enabled and has an ads array, and otherwise callers get null. The ceiling placement is handed to
 * CeilingADStrategy, which builds its list from the ceiling levels.
 */
using System;
using System.IO;
using UnityEngine;

namespace IxriTra {

	/// <summary>
	/// Field names must match the JSON keys, because JsonUtility maps fields by name.
	/// </summary>
	[Serializable]
	public class ADConfigs
	{
		public ADConfig launch;
		public ADConfig new_game;
		public ADConfig game_win;
		public ADConfig play_banner;
		public ADConfig play_menu;
		public ADConfig app_resume;
		public ADConfig magic_video;
		public ADConfig ceiling;

		public ADConfig ceiling_1;
		public ADConfig ceiling_2;
		public ADConfig ceiling_3;
		public ADConfig ceiling_4;
		public ADConfig ceiling_5;
		public ADConfig ceiling_6;

		public ADConfig flip_card;
		public ADConfig quit_game;
	}

	/// <summary>
	/// An enable of 0 switches a placement off in every getter that checks it, and
	/// CachableInterstitialAD reads load_type as how many of the priority-sorted ads it caches.
	/// </summary>
	[Serializable]
	public class ADConfig
	{
		public int enable;
		public int style;
		public int load_type;
		public int display_interval;
		public AD[] ads;
	}

    // ad_network    
    //1 -----> facebook
    //2 -----> admob

    [Serializable]
	public class AD
	{
		public int ad_network;
		public string key;
		/// <summary>
		/// Lower values load first, because CachableInterstitialAD sorts the ads ascending by this
		/// value.
		/// </summary>
		public int priority;
		public int weight;
		/// <summary>
		/// BannerAD casts this to BannerADType and HighestNativeKeyStyle casts it to
		/// ADKeyStyleType, so its numbers must match those enums.
		/// </summary>
		public int key_style;

		/// <summary>
		/// weight and key_style keep their default of 0 when an AD is built through this
		/// constructor.
		/// </summary>
		public AD(int network, string key, int priority)
		{
			ad_network = network;
			this.key = key;
			this.priority = priority;
		}

		public bool IsFaceBook()
		{
			return ad_network == 1;
		}

		public bool IsAdmob()
		{
			return ad_network == 2;
		}
	}


	public class ADControl
	{

		/// <summary>
		/// Shared by every getter and replaced by each IsConfigLoaded or MagicRewardADConfig call;
		/// it is null when the file is missing or cannot be parsed.
		/// </summary>
		static ADConfigs configs;

        static ADControl()
        {
            configs = LoadADConfigs();
        }

        /// <summary>
        /// Returns the key_style of the first Audience Network ad in array order whose style is not
        /// 1; a disabled, missing or empty list, or a list with no such ad, gives None.
        /// </summary>
        public static ADKeyStyleType HighestNativeKeyStyle(ADConfig adConfig)
        {
            if (adConfig.enable == 0 || adConfig.ads == null || adConfig.ads.Length == 0)
            {
                return ADKeyStyleType.None;
            }
            foreach(var ad in adConfig.ads)
            {
                if (ad.IsFaceBook() && ad.key_style != 1)
                {
                    return (ADKeyStyleType)ad.key_style;
                }
            }
            return ADKeyStyleType.None;
        }

        //=============Config属性===============

        // Launch启动时候的广告
        public static ADConfig LaunchADConfig()
        {
            // On the first launch no launch ad is offered, and the file is not even read.
            if (UserActiveInfo.IsFirstLaunch())
            {
                return null;
            }
            // When the file is missing, unreadable or has no launch ads, a fallback config with
            // one Audience Network ad is returned so a launch ad is still attempted.
            if (!IsConfigLoaded() || configs == null || configs.launch == null || configs.launch.ads == null)
            {
                return new ADConfig() {
                    enable = 1,
                    ads = new AD[] { new AD(1, "YOUR_FB_PLACEMENT_ID", 1) }
                };
            }

            // A file that exists but disables launch gives null rather than the fallback.
            return configs.launch.enable == 0 ? null : configs.launch;
        }

        // 顶部魔法棒奖励广告
        public static ADConfig MagicRewardADConfig()
		{
            // Reloads the file directly instead of going through IsConfigLoaded, so this placement
            // works even without a launch section; enable is not checked here.
            configs = LoadADConfigs();
			if(configs == null || configs.magic_video == null || configs.magic_video.ads == null)
			{
				return null;
			}
			return configs.magic_video;
		}

        // 顶部右上角多广告策略的广告
        public static ADConfig CeilingADConfig()
        {
            if (!IsConfigLoaded())
            {
                return null;
            }
            // The whole config set is passed because the ceiling list may come from ceiling or
            // from ceiling_1 to ceiling_6.
            return CeilingADStrategy.GetCeilingADConfig(configs);
        }

        // New Game广告
        public static ADConfig NewGameADConfig()
        {
            // An empty ads array counts as disabled here, as in GameWin, QuitGame and FlipCard,
            // while PlayBanner and AppResume only require the array to exist.
            if (!IsConfigLoaded() || configs.new_game == null || configs.new_game.enable == 0  || configs.new_game.ads == null || configs.new_game.ads.Length == 0)
            {
                return null;
            }
            return configs.new_game;
        }

        // game banner广告
        public static ADConfig PlayBannerADConfig()
        {
            if (!IsConfigLoaded() || configs.play_banner == null || configs.play_banner.ads == null || configs.play_banner.enable == 0)
            {
                return null;
            }
            return configs.play_banner;
        }

        public static string PlayBannerAdMobKey()
        {
            if (!IsConfigLoaded() || configs.play_banner == null || configs.play_banner.ads == null || configs.play_banner.enable == 0)
            {
                return null;
            }
            // Returns the key of the first AdMob ad in array order, ignoring priority, or null
            // when the placement has none.
            foreach(var ad in configs.play_banner.ads)
            {
                if (ad.IsAdmob())
                {
                    return ad.key;
                }
            }
            return null;
        }

        // GameWin广告
        public static ADConfig GameWinADConfig()
        {
            if (!IsConfigLoaded() || configs.game_win == null || configs.game_win.ads == null || configs.game_win.enable == 0 || configs.game_win.ads.Length == 0)
            {
                return null;
            }
            return configs.game_win;
        }

        public static ADConfig QuitGameADConfig()
        {
            if (!IsConfigLoaded() || configs.quit_game == null || configs.quit_game.ads == null || configs.quit_game.enable == 0 || configs.quit_game.ads.Length == 0)
            {
                return null;
            }
            return configs.quit_game;
        }

        // AppResumeBrowser退出应用时候的广告
        public static ADConfig AppResumeADConfig()
        {
			if (!IsConfigLoaded())
			{
				return null;
			}
			if(configs.app_resume== null || configs.app_resume.ads == null || configs.app_resume.enable == 0)
			{
				return null;
			}
            return configs.app_resume;
        }

        // Menu界面广告的配置
        public static string PlayMenuKey()
        {
            if (!IsConfigLoaded())
            {
                return null;
            }
            if (configs.play_menu == null || configs.play_menu.ads == null || configs.play_menu.enable == 0)
            {
                return null;
            }
            // Only the first Audience Network ad's key is used, and AdMob entries in play_menu are
            // skipped.
            foreach (var ad in configs.play_menu.ads)
            {
                if (ad.IsFaceBook())
                {
                    return ad.key;
                }
            }
            return null;
        }

        public static ADConfig FlipCardADConfig()
        {
            if (!IsConfigLoaded() || configs.flip_card == null || configs.flip_card.ads == null || configs.flip_card.enable == 0 || configs.flip_card.ads.Length == 0)
            {
                return null;
            }
            return configs.flip_card;
        }

        /// <summary>
        /// Appended directly to Application.persistentDataPath, so the leading slash supplies the
        /// separator.
        /// </summary>
        private const string AD_PATH = "/adsconfig.json";

        private static ADConfigs LoadADConfigs()
        {
            if (File.Exists(Application.persistentDataPath + AD_PATH))
            {
                // Any read or parse error is swallowed and treated like a missing file, so the
                // getters return null, or the launch fallback.
                try
                {
                    string json = File.ReadAllText(Application.persistentDataPath + AD_PATH);
                    return JsonUtility.FromJson<ADConfigs>(json);
                }
                catch
                {

                }
            }
            return null;
        }

        private static bool IsConfigLoaded()
        {
            // Rereads the file on every call so the latest contents are used; this also replaces
            // whatever the static constructor loaded.
            configs = LoadADConfigs();
            // A file without a launch section counts as not loaded, which disables every placement
            // gated by this check.
            return configs != null && configs.launch != null;
        }
	}
}
