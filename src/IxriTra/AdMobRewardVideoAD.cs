/*
 * Wraps the Google Mobile Ads shared rewarded video instance for the rest of the game. LoadVideoAD
 * stores the key, subscribes to the SDK events once and requests an ad. The SDK events then
 * forward to the static OnAD* callbacks, notify ADBehavior on opening, and report request, fill,
 * impression and rewarded events under the stored key. ShowVideoAD plays only when the instance
 * reports a loaded ad.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

namespace IxriTra
{
    public class AdMobRewardVideoAD
    {
        /// <summary>
        /// Each callback is read when its event fires, so replacing one later changes which handler
        /// runs.
        /// </summary>
        public static ADEventHandler OnADRewarded { set; get; }
        public static ADEventHandler OnADClosed { set; get; }
        public static ADEventHandler OnADLoaded { set; get; }
        public static ADEventHandler OnADFailedToLoad { set; get; }

        /// <summary>
        /// Prevents a second subscription on the shared instance; without it, every LoadVideoAD
        /// would add another set of lambdas and each event would run its callbacks repeatedly.
        /// </summary>
        static bool rewardBasedEventHandlersSet;

        /// <summary>
        /// Kept static so the event lambdas, which are set up only once, report whichever key the
        /// latest LoadVideoAD passed.
        /// </summary>
        static string adKey;

        public static void LoadVideoAD(string key)
        {
            adKey = key;
            RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
            // Handlers are attached before LoadAd so that the load result is not missed.
            SetHandlers();
            AdRequest request = new AdRequest.Builder().Build();
            rewardBasedVideo.LoadAd(request, adKey);
            Debug.Log("reward video is loading");
            AnalyticsHelper.ReportPDEvent("admob", adKey, "request");
        }

        static void SetHandlers()
        {
            if (!rewardBasedEventHandlersSet)
            {
                RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
                //加载广告成功回调函数
                rewardBasedVideo.OnAdLoaded += (object sender, EventArgs args) =>
                {
                    Debug.Log("reward video loaded");
                    if (OnADLoaded != null)
                    {
                        OnADLoaded.Invoke();
                    }
                    AnalyticsHelper.ReportPDEvent("admob", adKey, "fill");
                };
                //加载广告失败回调函数
                rewardBasedVideo.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs args) =>
                {
                    Debug.Log("reward video load failed: " + args.Message);
                    if (OnADFailedToLoad != null)
                    {
                        OnADFailedToLoad.Invoke();
                    }
                };
                // 用户获得奖励回调函数
                rewardBasedVideo.OnAdRewarded += (object sender, Reward args) =>
                {
                    string type = args.Type;
                    double amount = args.Amount;
                    Debug.Log("User rewarded with: " + amount.ToString() + " " + type);
                    if (OnADRewarded != null)
                    {
                        OnADRewarded.Invoke();
                    }
                    AnalyticsHelper.ReportPDEvent("admob", adKey, "rewarded");
                };
                // 广告被点击，将要跳去其他APP时的回调函数
                rewardBasedVideo.OnAdOpening += (object sender, EventArgs args) =>
                {
                    // An opening is treated as a click for ADBehavior and is reported to analytics
                    // as an impression.
                    ADBehavior.instance.ADDidClick();
                    AnalyticsHelper.ReportPDEvent("admob", adKey, "impression");
                };
                // 广告关闭回调函数
                rewardBasedVideo.OnAdClosed += (object sender, EventArgs args) =>
                {
                    if (OnADClosed != null)
                    {
                        OnADClosed.Invoke();
                    }
                };
                rewardBasedEventHandlersSet = true;
            }
        }

        /// <summary>
        /// 显示视频广告
        /// </summary>
        public static void ShowVideoAD()
        {
            // If nothing has loaded, this call does nothing and no callback fires, so callers need
            // IsLoaded to know whether anything will show.
            RewardBasedVideoAd rewardBasedVideo = RewardBasedVideoAd.Instance;
            if (rewardBasedVideo.IsLoaded())
            {
                rewardBasedVideo.Show();
            }
        }

        /// <summary>
        /// 视频广告是否加载完成
        /// </summary>
        public static bool IsLoaded()
        {
            return RewardBasedVideoAd.Instance.IsLoaded();
        }
    };
}
