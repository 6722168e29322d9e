/*
 * Stand-ins for the two ad SDKs (Google Mobile Ads and Audience Network) and for the analytics
 * service, which can't be had here. An ad load succeeds on a later frame, never inside the load
 * call (the game sets its handlers after LoadAd). Showing an ad logs it and raises the impression,
 * the reward (rewarded video) and the close, as the SDK would when the player has watched it.
 * Analytics events are only logged.
 */
using System;
using System.Collections;
using UnityEngine;

public static class AnalyticsHelper
{
    public static void ReportPDEvent(string category, string action, string label)
    {
        Debug.Log("analytics: " + category + " " + action + " " + label);
    }

    public static void TrackUserBehavior(string category, string action)
    {
        Debug.Log("analytics: " + category + " " + action);
    }

    public static void ReportPDOnImpression(string key, int viewId, int index)
    {
        Debug.Log("analytics: impression " + key + " view " + viewId + " #" + index);
    }
}

namespace GoogleMobileAds.Api
{
    public class AdRequest
    {
        public class Builder
        {
            public AdRequest Build()
            {
                return new AdRequest();
            }
        }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    public class CustomNativeEventArgs : EventArgs
    {
    }

    public class Reward : EventArgs
    {
        public string Type { get; set; }

        public double Amount { get; set; }
    }

    public class AdSize
    {
        public static readonly AdSize SmartBanner = new AdSize();
    }

    public enum AdPosition
    {
        Top,
        Bottom
    }

    public class BannerView
    {
        private readonly string key;

        /// <summary>
        /// The ad size and position are ignored here, unlike the Google Mobile Ads banner, which
        /// takes its size and screen place from them.
        /// </summary>
        public BannerView(string adUnitId, AdSize adSize, AdPosition position)
        {
            key = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// This load always succeeds on a later frame and never raises OnAdFailedToLoad, unlike the
        /// SDK, whose loads can fail.
        /// </summary>
        public void LoadAd(AdRequest request)
        {
            Engine.Later(() => OnAdLoaded?.Invoke(this, EventArgs.Empty));
        }

        public void Show()
        {
            Debug.Log("ad: admob banner " + key + " shown");
        }

        public void Hide()
        {
            Debug.Log("ad: admob banner " + key + " hidden");
        }

        /// <summary>
        /// The body is empty here, while the SDK's Destroy frees the banner.
        /// </summary>
        public void Destroy()
        {
        }
    }

    public class InterstitialAd
    {
        private readonly string key;
        private bool loaded;

        public InterstitialAd(string adUnitId)
        {
            key = adUnitId;
        }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request)
        {
            Engine.Later(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("ad: admob interstitial " + key + " shown");
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Later(() => OnAdClosed?.Invoke(this, EventArgs.Empty));
        }

        public void Destroy()
        {
        }
    }

    public class RewardBasedVideoAd
    {
        private string key;
        private bool loaded;

        public static RewardBasedVideoAd Instance { get; } = new RewardBasedVideoAd();

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            key = adUnitId;
            Engine.Later(() =>
            {
                loaded = true;
                OnAdLoaded?.Invoke(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded()
        {
            return loaded;
        }

        public void Show()
        {
            Debug.Log("ad: admob reward video " + key + " shown");
            loaded = false;
            OnAdOpening?.Invoke(this, EventArgs.Empty);
            Engine.Later(() =>
            {
                // The reward type and amount are fixed in this stub, whereas the SDK reports the
                // reward set up for the ad unit.
                OnAdRewarded?.Invoke(this, new Reward { Type = "magic", Amount = 1 });
                OnAdClosed?.Invoke(this, EventArgs.Empty);
            });
        }
    }
}

namespace AudienceNetwork
{
    /// <summary>What every Audience Network ad shares: a placement, a load on a later frame.</summary>
    public abstract class AudienceAd : IDisposable
    {
        protected readonly string placementId;
        protected bool loaded;

        protected AudienceAd(string placementId)
        {
            this.placementId = placementId;
        }

        public void Register(GameObject gameObject)
        {
        }

        public bool IsValid()
        {
            return loaded;
        }

        public void Dispose()
        {
            loaded = false;
        }

        protected void LoadLater(Action didLoad)
        {
            Engine.Later(() =>
            {
                loaded = true;
                didLoad?.Invoke();
            });
        }
    }

    public class AdView : AudienceAd
    {
        public AdView(string placementId, Enum size) : base(placementId)
        {
        }

        public Action AdViewDidLoad { get; set; }
        public Action<string> AdViewDidFailWithError { get; set; }
        public Action AdViewWillLogImpression { get; set; }
        public Action AdViewDidClick { get; set; }

        public void LoadAd()
        {
            LoadLater(() => AdViewDidLoad?.Invoke());
        }

        /// <summary>
        /// This only returns true and places nothing, unlike Audience Network, where Show puts the
        /// banner at the given y.
        /// </summary>
        public bool Show(double y)
        {
            return true;
        }

        public void SetVisible(bool visible)
        {
            Debug.Log("ad: audience banner " + placementId + (visible ? " shown" : " hidden"));
            if (visible)
            {
                AdViewWillLogImpression?.Invoke();
            }
        }
    }

    public class InterstitialAd : AudienceAd
    {
        public InterstitialAd(string placementId) : base(placementId)
        {
        }

        public Action InterstitialAdDidLoad { get; set; }
        public Action<string> InterstitialAdDidFailWithError { get; set; }
        public Action InterstitialAdWillLogImpression { get; set; }
        public Action InterstitialAdDidClose { get; set; }

        public void LoadAd()
        {
            LoadLater(() => InterstitialAdDidLoad?.Invoke());
        }

        public bool Show()
        {
            Debug.Log("ad: audience interstitial " + placementId + " shown");
            InterstitialAdWillLogImpression?.Invoke();
            Engine.Later(() => InterstitialAdDidClose?.Invoke());
            return true;
        }
    }

    public class RewardedVideoAd : AudienceAd
    {
        public RewardedVideoAd(string placementId) : base(placementId)
        {
        }

        public Action RewardedVideoAdDidLoad { get; set; }
        public Action<string> RewardedVideoAdDidFailWithError { get; set; }
        public Action rewardedVideoAdWillLogImpression { get; set; }
        public Action RewardedVideoAdComplete { get; set; }
        public Action rewardedVideoAdDidClick { get; set; }
        public Action rewardedVideoAdDidClose { get; set; }

        public void LoadAd()
        {
            LoadLater(() => RewardedVideoAdDidLoad?.Invoke());
        }

        public bool Show()
        {
            Debug.Log("ad: audience reward video " + placementId + " shown");
            rewardedVideoAdWillLogImpression?.Invoke();
            Engine.Later(() =>
            {
                RewardedVideoAdComplete?.Invoke();
                rewardedVideoAdDidClose?.Invoke();
            });
            return true;
        }
    }

    public class NativeAd : AudienceAd
    {
        public NativeAd(string placementId) : base(placementId)
        {
        }

        public Action NativeAdDidLoad { get; set; }
        public Action<string> NativeAdDidFailWithError { get; set; }
        public Action NativeAdWillLogImpression { get; set; }
        public Action NativeAdDidClick { get; set; }

        public string Title
        {
            // The title and the texts below are made up from the placement, where the real native
            // ad returns the loaded ad's content.
            get { return loaded ? "Ad " + placementId : null; }
        }

        public string SocialContext
        {
            get { return loaded ? "Sponsored" : null; }
        }

        public string CallToAction
        {
            get { return loaded ? "Install" : null; }
        }

        public string IconImageURL
        {
            get { return loaded ? "icon:" + placementId : null; }
        }

        public string CoverImageURL
        {
            get { return loaded ? "cover:" + placementId : null; }
        }

        public Sprite IconImage { get; private set; }

        public Sprite CoverImage { get; private set; }

        /// <summary>
        /// The body is empty here, while the SDK registers the object and buttons for impression
        /// and click tracking.
        /// </summary>
        public void RegisterGameObjectForImpression(GameObject gameObject, UnityEngine.UI.Button[] clickableButtons)
        {
        }

        public void LoadAd()
        {
            LoadLater(() => NativeAdDidLoad?.Invoke());
        }

        public IEnumerator LoadIconImage(string url)
        {
            yield return null;
            IconImage = Sprite.Named(url);
        }

        public IEnumerator LoadCoverImage(string url)
        {
            yield return null;
            CoverImage = Sprite.Named(url);
        }
    }

    namespace Utility
    {
        public static class AdUtility
        {
            public static double convert(int pixels)
            {
                return pixels / 2.625;
            }
        }
    }
}
