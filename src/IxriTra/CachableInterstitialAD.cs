/*
 * Loads every interstitial in an ADConfig at once, ordered by priority, and keeps those among the
 * first load_type positions that succeed in a priority-sorted cache. GetADToShow takes ads from
 * the front of that cache and, until the first ad is handed out, can also return any other ad that
 * loaded successfully. Two components live on one GameObject and are reached through the static
 * newgame and win fields. Once the best-ranked successful ad is known, its key goes to
 * CeilingADStrategy, and null goes there once every ad has failed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace IxriTra
{
    /// <summary>
    /// Pairs a loaded ad with its configured priority so that AddCachableAD can keep the cache
    /// sorted.
    /// </summary>
    class PriorityInterstitialAD
    {
        public InterstitialAD ad;
        public int priority;
    }

    /// <summary>
    /// 广告优先级缓冲加载，一旦某个广告加载完成，随着优先级遍历缓存时候，缓存池中已经存在和全局加载
    /// 中的广告都可以作为播放的广告使用。
    /// </summary>
    public class CachableInterstitialAD : MonoBehaviour
    {

        /// <summary>
        /// Both fields are set by the first component's Awake.
        /// </summary>
        public static CachableInterstitialAD newgame;
        public static CachableInterstitialAD win;

        /// <summary>
        /// 缓冲池中需要缓冲的广告
        /// </summary>
        private List<PriorityInterstitialAD> cachedADs;

        /// <summary>
        /// 全局加载的广告都放到这个缓冲池中选择
        /// </summary>
        private List<InterstitialAD> loadingADs;

        /// <summary>
        /// 加载的广告状态
        /// </summary>
        private List<ADStatus> adStatuses;

        /// <summary>
        /// 正在加载
        /// </summary>
        private bool isLoading;

        /// <summary>
        /// 开始加载时设置为false，播放之后设置为true，防止被重复的广告稀释
        /// </summary>
        private bool useCacheOnly;

        /// <summary>
        /// 某个广告加载完成的回调
        /// </summary>
        public InterstitialADEventHandler OnSomeADLoaded { get; set; }

        /// <summary>
        /// Set once the highest fill of the current round has been reported, so later completions
        /// do not report again; LoadADConcurrently resets it.
        /// </summary>
        private bool maxFillReported;

        void Awake()
        {
            // The win instance is added beside this one, and its own Awake leaves both in place.
            if (newgame != null && newgame != this)
            {
                return;
            }
            newgame = this;
            win = gameObject.AddComponent<CachableInterstitialAD>();
        }

        /// <summary>
        /// The cache list is created here, before Awake runs, so it exists on both components
        /// before any other call.
        /// </summary>
        public CachableInterstitialAD()
        {
            cachedADs = new List<PriorityInterstitialAD>();
        }

        public void LoadAD(ADConfig adConfig, GameObject impressionObject, Button[] buttons = null)
        {
            // A round that is already running is never restarted, and a config without ads is
            // ignored.
            if (isLoading || adConfig == null || adConfig.ads == null || adConfig.ads.Length == 0)
            {
                return;
            }

            // A cache full of valid ads is reused instead of loading again, and a single invalid
            // entry is enough to start a new round.
            if (HasCachedAD())
            {
                return;
            }
            LoadADConcurrently(adConfig, impressionObject, buttons);
        }

        public bool HasCachedAD()
        {
            if (cachedADs.Count == 0)
            {
                return false;
            }
            foreach (var ad in cachedADs)
            {
                if (!ad.ad.IsValid())
                {
                    return false;
                }
            }
            return true;
        }

        public void ClearADs()
        {
            cachedADs.Clear();
            // This also blocks the fallback to loadingADs in GetADToShow until the next round
            // starts.
            useCacheOnly = true;
        }

        /// <summary>
        /// 获取某个可以播放的广告
        /// </summary>
        public InterstitialAD GetADToShow()
        {
            while (cachedADs.Count > 0)
            {
                // Takes from the front, which holds the lowest priority number, and discards
                // invalid entries along the way.
                PriorityInterstitialAD padToShow = cachedADs[0];
                cachedADs.RemoveAt(0);

                if (padToShow.ad.IsValid())
                {
                    // Once one ad has been handed out, later calls use only the cache.
                    useCacheOnly = true;
                    return padToShow.ad;
                }
            }

            // Falls back to any successful ad from the current round, in priority order, but only
            // while nothing has been handed out since the round began.
            if (adStatuses != null && !useCacheOnly)
            {
                for (int i = 0; i < adStatuses.Count; i++)
                {
                    if (adStatuses[i] == ADStatus.LoadSuccess)
                    {
                        InterstitialAD ad = loadingADs[i];
                        if (ad.IsValid())
                        {
                            useCacheOnly = true;
                            return ad;
                        }
                    }
                }
            }
            
            return null;
        }


        /// <summary>
        /// 把一个广告插入排队队列
        /// </summary>
        private void AddCachableAD(PriorityInterstitialAD pad)
        {
            // Inserts after every entry whose priority is less than or equal, keeping ascending
            // order with ties in arrival order: inserting 3 into [1, 3, 5] puts it at index 2,
            // giving [1, 3, 3, 5].
            int beforePosition = 0;

            for (int i = 0; i < cachedADs.Count(); i++)
            {
                if (cachedADs[i].priority <= pad.priority)
                {
                    beforePosition = i + 1;
                }
                else
                {
                    beforePosition = i;
                    break;
                }
            }
            cachedADs.Insert(beforePosition, pad);
        }

        private void LoadADConcurrently(ADConfig adConfig, GameObject impressionObject, Button[] buttons)
        {
            // Starts a new round: the fallback is enabled again and the load statuses start over.
            useCacheOnly = false;
            isLoading = true;
            loadingADs = new List<InterstitialAD>();
            adStatuses = new List<ADStatus>();

            maxFillReported = false;

            // OrderBy is stable, so equal priorities keep their config order, and every position
            // below refers to this sorted order.
            var adsToLoad = adConfig.ads.OrderBy(key => key.priority).ToArray();
            int totalCount = adsToLoad.Length;
            // Shared by all the closures below; the round ends when successes and failures
            // together reach totalCount.
            int completeCount = 0;
            // Only ads at sorted positions below load_type are cached: with load_type 2 and four
            // ads, positions 0 and 1 can enter the cache, while 2 and 3 are reachable only through
            // the fallback.
            int cacheCount = adConfig.load_type;

            for (int i = 0; i < adsToLoad.Length; i++)
            {
                // A per-iteration copy, so each closure keeps its own position instead of the loop
                // variable's final value.
                int adIndex = i;
                var ad = adsToLoad[i];
                InterstitialAD interstitialAD = new InterstitialAD(ad.ad_network, ad.key, ad.key_style);

                interstitialAD.OnADLoaded = (a) =>
                {
                    completeCount++;
                    if (completeCount == totalCount)
                    {
                        isLoading = false;
                    }
                    adStatuses[adIndex] = ADStatus.LoadSuccess;
                    // 缓冲加载的广告，
                    if (adIndex < cacheCount)
                    {
                        PriorityInterstitialAD pad = new PriorityInterstitialAD();
                        pad.priority = ad.priority;
                        pad.ad = interstitialAD;
                        AddCachableAD(pad);
                        Debug.Log("Cachable AD " + adIndex + " is cached");
                    }
                    // Audience Network native ads also need their icon and cover images, which are
                    // fetched as coroutines on this component.
                    if (interstitialAD.FBNativeAD != null)
                    {
                        StartCoroutine(interstitialAD.FBNativeAD.LoadIconImage(interstitialAD.FBNativeAD.IconImageURL()));
                        StartCoroutine(interstitialAD.FBNativeAD.LoadCoverImage(interstitialAD.FBNativeAD.CoverImageURL()));
                    }
                    Debug.Log("Cachable AD " + adIndex + " is loaded");
                    if (OnSomeADLoaded != null)
                    {
                        OnSomeADLoaded(interstitialAD);
                    }
                    ADFinishLoading(interstitialAD);
                };

                interstitialAD.OnADFailedToLoad = (a) =>
                 {
                     completeCount++;
                     if (completeCount == totalCount)
                     {
                         isLoading = false;
                     }
                     adStatuses[adIndex] = ADStatus.LoadFailure;
                     Debug.Log("Cachable AD " + adIndex + " load failed");
                     ADFinishLoading(interstitialAD);
                 };

                if (interstitialAD.ADType == InterstitialADType.FBInterstial)
                {
                    interstitialAD.OnADOpening = (a) =>
                    {
                        // Reports the ad's 1-based position in priority order along with the
                        // impression.
                        AnalyticsHelper.ReportPDOnImpression(ad.key, 8, (adIndex + 1));
                    };
                }

                // Both lists are filled before LoadAD, so a callback that arrives during LoadAD
                // still finds its index.
                loadingADs.Add(interstitialAD);
                adStatuses.Add(ADStatus.Loading);
                interstitialAD.LoadAD(impressionObject, buttons);

                Debug.Log("Cachable AD " + adIndex + " is loading");
            }
        }

        private void ADFinishLoading(InterstitialAD ad)
        {
            // Walks positions in priority order, and an earlier ad that is still loading means the
            // best fill is not yet known: [Failure, Success, Loading] reports the key at position
            // 1, while [Failure, Loading, Success] waits for position 1 to finish.
            for (int i = 0; i < adStatuses.Count; i++)
            {
                if (adStatuses[i] == ADStatus.Loading)
                {
                    return;
                } else if (adStatuses[i] == ADStatus.LoadSuccess)
                {
                    if (!maxFillReported)
                    {
                        maxFillReported = true;
                        CeilingADStrategy.UpdateLastHighestFillAD(loadingADs[i].ADKey);
                    }
                    return;
                }
            }
            // Reached only when every ad in the round failed, which resets the ceiling level; this
            // happens for a round on either component.
            CeilingADStrategy.UpdateLastHighestFillAD(null);
        }

    }

}
