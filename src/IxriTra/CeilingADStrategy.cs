/*
 * Chooses which ads the ceiling slot loads, moving along a ladder of up to six levels taken from
 * ceiling_1 to ceiling_6. The level of the last highest-priority fill is kept in lastMaxLevelIndex
 * and saved in PlayerPrefs together with the level count, and GetCeilingADConfig builds its list
 * around that level. UpdateLastHighestFillAD, which CachableInterstitialAD calls, sets the level
 * from a filled key or resets it on null. It can match keys only after GetCeilingADConfig has
 * parsed the levels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace IxriTra
{
    public class CeilingADStrategy
    {

        private const string PREF_TOTAL_LEVEL = "ceiling_total_level";
        private const string PREF_MAX_LEVEL = "ceiling_max_lvl_idx";


        /// <summary>
        /// Level count at the time the index was saved; a different count on the next parse
        /// invalidates the saved index.
        /// </summary>
        static int totalLevels;
        /// <summary>
        /// -1 means no fill has been recorded, which makes GetCeilingADConfig load the first ad of
        /// every level.
        /// </summary>
        static int lastMaxLevelIndex;

        /// <summary>
        /// Set only when GetCeilingADConfig uses the levels; until then UpdateLastHighestFillAD
        /// resets the index for any key.
        /// </summary>
        static List<ADConfig> configLevels;

        static CeilingADStrategy()
        {

            lastMaxLevelIndex = -1;
            totalLevels = PlayerPrefs.GetInt(PREF_TOTAL_LEVEL, 0);
            lastMaxLevelIndex = PlayerPrefs.GetInt(PREF_MAX_LEVEL, -1);
        }

        /// <summary>
        /// 最高优先级填充成功的广告，用于构建顶部广告的上升层级，
        /// 根据adKey在各个level配置列表中的位置确定最高层级，adKey为null时重置层级
        /// </summary>
        /// <param name="adKey"></param>
        public static void UpdateLastHighestFillAD(string adKey)
        {
            if (adKey == null || configLevels == null)
            {
                lastMaxLevelIndex = -1;
                SaveCurrentFillLevel();
                return;
            }
            // Levels are searched from the lowest, so a key listed in several levels matches the
            // lowest of them; an unknown key leaves the index and the saved prefs unchanged.
            for(int i = 0; i < configLevels.Count; i ++){
                var config = configLevels[i];
                foreach(var ad in config.ads)
                {
                    if(adKey.Equals(ad.key))
                    {
                        lastMaxLevelIndex = i;
                        SaveCurrentFillLevel();
                        Debug.Log("last max: " + i);
                        return;
                    }
                }
            }
        }

        public static ADConfig GetCeilingADConfig(ADConfigs configs)
		{
			// A plain ceiling config with ads replaces the ladder entirely and leaves configLevels
			// untouched.
			if (configs.ceiling != null && configs.ceiling.ads != null)
			{
				return configs.ceiling;
			}

            configLevels = ParseLevels(configs);

            if (configLevels == null || configLevels.Count == 0)
            {
                return null;
            }

			// These resets are not written to PlayerPrefs until the next UpdateLastHighestFillAD
			// call.
			if (totalLevels != configLevels.Count)
			{
				totalLevels = configLevels.Count;
				lastMaxLevelIndex = -1;
			}

			if (lastMaxLevelIndex >= totalLevels)
			{
				lastMaxLevelIndex = -1;
			}

            ADConfig configToShow = new ADConfig();
            // With no recorded fill, the list takes the first ad of each non-empty level, so six
            // non-empty levels give six ads.
            if (lastMaxLevelIndex < 0)
            {
                List<AD> firstAds = new List<AD>();
                for(int i = 0; i < totalLevels; i ++)
                {
                    if (configLevels[i].ads.Length > 0)
                    {
                        firstAds.Add(configLevels[i].ads[0]);
                    }
                }
                configToShow.ads = firstAds.ToArray();
            }
            else
            {
                List<AD> adsToLoad = new List<AD>();
                // With a recorded level, the list reaches down to the last ad of each of the two
                // levels below, fills up to four ads with the current level, then adds one ad from
                // the level above.
                if (lastMaxLevelIndex > 1)
                {
                    ADConfig levelMinus2 = configLevels[lastMaxLevelIndex - 2];
                    if (levelMinus2.ads.Length > 0)
                    {
                        adsToLoad.Add(levelMinus2.ads[levelMinus2.ads.Length - 1]);
                    }
                }
                if (lastMaxLevelIndex > 0)
                {
                    ADConfig levelMinus1 = configLevels[lastMaxLevelIndex - 1];
                    int adCount = levelMinus1.ads.Length;
                    if (adCount > 0)
                    {
                        adsToLoad.Add(levelMinus1.ads[adCount - 1]);
                    }
                }
                ADConfig currentLevel = configLevels[lastMaxLevelIndex];
                // Example: at level index 2 with three ads per level, levels 0 and 1 add one ad
                // each, leaving 2 slots; three ads do not fit, so ads[0] and one random ad from
                // ads[1] or ads[2] are taken, then ads[0] of level 3, five ads in total.
                int remainCount = 4 - adsToLoad.Count;
                if (currentLevel.ads.Length <= remainCount)
                {
                    adsToLoad.AddRange(currentLevel.ads);
                }
                else
                {
                    adsToLoad.Add(currentLevel.ads[0]);
                    if (currentLevel.ads.Length >= 2)
                    {
                        // Random.Range with int arguments excludes the maximum, so the pick is
                        // always one of ads[1] to the last ad.
                        int index = UnityEngine.Random.Range(1, currentLevel.ads.Length);
                        adsToLoad.Add(currentLevel.ads[index]);
                    }
                }

                if (lastMaxLevelIndex + 1 < configLevels.Count)
                {
                    ADConfig levelPlus1 = configLevels[lastMaxLevelIndex + 1];
                    if (levelPlus1.ads.Length > 0)
                    {
                        adsToLoad.Add(levelPlus1.ads[0]);
                    }
                }

                configToShow.ads = adsToLoad.ToArray();
            }

			configToShow.enable = 1;
			// A load_type equal to the count makes CachableInterstitialAD cache every ad in this
			// list.
			configToShow.load_type = configToShow.ads.Length;
			for(int i = 0; i < configToShow.ads.Length; i++)
			{
				// Priorities are overwritten on the selected AD objects so that loading order
				// follows list order, with lower levels first.
				configToShow.ads[i].priority = i + 1;
			}
			return configToShow;
        }

        private static List<ADConfig> ParseLevels(ADConfigs configs)
        {
            if (configs == null)
            {
                return null;
            }
            List<ADConfig> levelConfigs = new List<ADConfig>();
            if (ShouldAddLevel(configs.ceiling_1))
            {
                levelConfigs.Add(configs.ceiling_1);
            }
            if (ShouldAddLevel(configs.ceiling_2))
            {
                levelConfigs.Add(configs.ceiling_2);
            }
            if (ShouldAddLevel(configs.ceiling_3))
            {
                levelConfigs.Add(configs.ceiling_3);
            }
            if (ShouldAddLevel(configs.ceiling_4))
            {
                levelConfigs.Add(configs.ceiling_4);
            }
            if (ShouldAddLevel(configs.ceiling_5))
            {
                levelConfigs.Add(configs.ceiling_5);
            }
            if (ShouldAddLevel(configs.ceiling_6))
            {
                levelConfigs.Add(configs.ceiling_6);
            }

            return levelConfigs;
        }

        private static bool ShouldAddLevel(ADConfig config)
        {
            // Levels with an empty ads array are still added, so they count toward totalLevels
            // even though they add no ad.
            return config != null && config.ads != null;
        }

        private static void SaveCurrentFillLevel()
        {
            PlayerPrefs.SetInt(PREF_TOTAL_LEVEL, totalLevels);
            PlayerPrefs.SetInt(PREF_MAX_LEVEL, lastMaxLevelIndex);
            PlayerPrefs.Save();
        }
    }
}
