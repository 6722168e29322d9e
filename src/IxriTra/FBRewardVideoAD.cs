/*
 * Wraps a single Audience Network rewarded video that is rebuilt on every load. LoadVideoAD
 * disposes any previous ad, registers a new one on the given GameObject, and wires its events to
 * the static OnAD* callbacks, ADBehavior and analytics under the key it was given. isLoaded
 * becomes true only on a successful load and turns false again when the ad closes. ShowVideoAD
 * plays only while isLoaded is true.
 */
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

namespace IxriTra
{
    public class FBRewardVideoAD
    {
        public static ADEventHandler OnADRewarded { set; get; }
        public static ADEventHandler OnADClosed { set; get; }
        public static ADEventHandler OnADLoaded { set; get; }
        public static ADEventHandler OnADFailedToLoad { set; get; }

        /// <summary>
        /// The reward video ad.
        /// </summary>
        private static RewardedVideoAd rewardedVideoAd;

        /// <summary>
        /// Whether the ad is loaded or not.
        /// </summary>
        private static bool isLoaded;

        public static void LoadVideoAD(string key, GameObject gameObject)
        {
            // Any earlier ad is replaced, even one that loaded but never showed, so only the
            // newest key can be shown.
            if (rewardedVideoAd != null)
            {
                rewardedVideoAd.Dispose();
            }
            rewardedVideoAd = new RewardedVideoAd(key);
            rewardedVideoAd.Register(gameObject);

            // 加载成功回调函数
            rewardedVideoAd.RewardedVideoAdDidLoad = () =>
            {
                Debug.Log("RewardedVideo ad loaded.");
                isLoaded = true;

                if (OnADLoaded != null)
                {
                    OnADLoaded.Invoke();
                }
                AnalyticsHelper.ReportPDEvent("audience", key, "fill");
            };

            // 加载失败回调函数
            rewardedVideoAd.RewardedVideoAdDidFailWithError = (string error) =>
            {
                Debug.Log("RewardedVideo ad failed to load with error: " + error);
                if (OnADFailedToLoad != null)
                {
                    OnADFailedToLoad.Invoke();
                }
            };

            // 播放成功回调函数，一般在此函数统计广告
            rewardedVideoAd.rewardedVideoAdWillLogImpression = () =>
            {
                // The impression is reported under the MagicVideo view id with position 1,
                // whatever placement the caller used.
                AnalyticsHelper.ReportPDOnImpression(key, ADViewIDConstants.MagicVideo, 1);
                AnalyticsHelper.ReportPDEvent("audience", key, "impression");
            };

            // rewarded 成功回调
            rewardedVideoAd.RewardedVideoAdComplete = () =>
            {
                if (OnADRewarded != null)
                {
                    OnADRewarded.Invoke();
                }
                AnalyticsHelper.ReportPDEvent("audience", key, "rewarded");
            };

            // 点击回调
            rewardedVideoAd.rewardedVideoAdDidClick = () =>
            {
                ADBehavior.instance.ADDidClick();
            };

            // 关闭回调
            rewardedVideoAd.rewardedVideoAdDidClose = () =>
            {
                // The closed ad is disposed and cleared, so IsLoaded is false and another
                // LoadVideoAD is needed before the next show.
                if (rewardedVideoAd != null)
                {
                    rewardedVideoAd.Dispose();
                    rewardedVideoAd = null;
                    isLoaded = false;
                }
                Debug.Log("RewardedVideo ad did close ");
                if (OnADClosed != null)
                {
                    OnADClosed.Invoke();
                }
            };

            // Reset before LoadAd, so a show attempt while the ad is still loading does nothing.
            isLoaded = false;

            Debug.Log("RewardedVideo ad is loading.");
            rewardedVideoAd.LoadAd();
            AnalyticsHelper.ReportPDEvent("audience", key, "request");
        }

        public static void ShowVideoAD()
        {
            Debug.Log("RewardedVideo ad try to show.");
            if (IsLoaded())
            {
                rewardedVideoAd.Show();
            }
        }

        public static bool IsLoaded()
        {
            // Requires both the load flag and a live ad, so nothing shows after a close or before
            // the current load succeeds.
            return isLoaded && rewardedVideoAd != null;
        }
    }
}
