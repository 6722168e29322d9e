/*
 * Wraps one bottom banner from either AdMob or Audience Network, chosen by BannerADType at
 * construction. The AdMob view is built in the constructor and requested on Load, while each Load
 * creates a new Audience Network view on the given GameObject. After loading, both kinds stay
 * hidden until Show is called. Both send load results to loadedHandler and failedHandler, clicks
 * to ADBehavior, and request, fill and impression events to analytics. Any other type leaves both
 * views null, so Load, Show and Hide do nothing.
 */
using GoogleMobileAds.Api;
using System;
using UnityEngine;

namespace IxriTra
{
    public class BannerAD
    {
        /// <summary>
        /// 已经成功加载一次广告的回调
        /// </summary>
        public ADEventHandler loadedHandler;

        /// <summary>
        /// 加载广告失败的回调
        /// </summary>
        public ADEventHandler failedHandler;

        /// <summary>
        /// Only the view that matches adType is used, and the other one stays null.
        /// </summary>
        private BannerView bannerView;

        private AudienceNetwork.AdView adView;

        private BannerADType adType;

        public string adKey;


        /// <summary>
        /// key_style is cast directly, so its numbers must match the values of BannerADType.
        /// </summary>
        public BannerAD(AD ad) : this(ad.key, (BannerADType)ad.key_style) { }

        public BannerAD(string bannerADKey, BannerADType adType)
        {
            this.adType = adType;
            this.adKey = bannerADKey;
            if (adType == BannerADType.AdMobBanner)
            {
                InitAdMob();
            }
            else if (adType == BannerADType.FBBanner)
            {
                InitFBBanner();
            }
        }

        /// <summary>
        /// Both fields are set to null after release, so a second Destroy call does nothing.
        /// </summary>
        public void Destroy()
        {
            if (bannerView != null)
            {
                bannerView.Destroy();
                bannerView = null;
            }
            if (adView != null)
            {
                adView.Dispose();
                adView = null;
            }
        }

        /// <summary>
        /// Handlers are attached once here, so they serve every later Load of the same view.
        /// </summary>
        private void InitAdMob()
        {
            // Instantiate the BannerView.
            bannerView = new BannerView(adKey, AdSize.SmartBanner, AdPosition.Bottom);
            // Called when an ad request has successfully loaded.
            bannerView.OnAdLoaded += (object sender, EventArgs e) =>
            {
                if (loadedHandler != null)
                {
                    loadedHandler.Invoke();
                }
                AnalyticsHelper.ReportPDEvent("admob", adKey, "fill");
            };
            // Called when an ad request failed to load.
            bannerView.OnAdFailedToLoad += (object sender, AdFailedToLoadEventArgs e) =>
            {
                if (failedHandler != null)
                {
                    failedHandler.Invoke();
                }
                Debug.Log("admob banner " + adKey + " load failed");
            };
            // Called when an ad is clicked.
            bannerView.OnAdOpening += (object sender, EventArgs e) =>
            {
                ADBehavior.instance.ADDidClick();
                AnalyticsHelper.ReportPDEvent("admob", adKey, "impression");
            };
        }

        private void LoadAdMobBanner()
        {
            // Create an empty ad request.
            AdRequest request = new AdRequest.Builder().Build();
            // Load the banner with the request.
            bannerView.LoadAd(request);
            // Hidden right after the request, so a filled banner stays off screen until Show is
            // called.
            bannerView.Hide();
            AnalyticsHelper.ReportPDEvent("admob", adKey, "request");

        }

        private void HideAdMobBanner()
        {
            bannerView.Hide();
        }

        private void ShowAdMobBanner()
        {
            bannerView.Show();
        }

        private void InitFBBanner()
        {
        }

        /// <summary>
        /// Each call disposes the previous view first, so a BannerAD holds only one Audience
        /// Network view at a time.
        /// </summary>
        private void LoadFBBanner(GameObject gameObject)
        {
            if (adView != null)
            {
                adView.Dispose();
                adView = null;
            }

            adView = new AudienceNetwork.AdView(adKey, AudienceNetwork.AdSize.BANNER_HEIGHT_50);
            adView.Register(gameObject);

            // Set delegates to get notified on changes or when the user interacts with the ad.
            adView.AdViewDidLoad = () =>
            {
                // Puts the 50-high banner at the bottom: for a converted screen height of 640, it
                // shows at y = 590.
                double y = AudienceNetwork.Utility.AdUtility.convert(Screen.height) - 50.0;
                adView.Show(y);
                // Show places the view at y, and it is then hidden at once so that, as on the
                // AdMob path, it appears only when Show is called.
                HideFBBanner();
                if (loadedHandler != null)
                {
                    loadedHandler.Invoke();
                }
                AnalyticsHelper.ReportPDEvent("audience", adKey, "fill");
            };

            adView.AdViewDidFailWithError = (string error) =>
            {
                if (failedHandler != null)
                {
                    failedHandler.Invoke();
                }
                Debug.Log("audience banner " + adKey + " load failed");
            };

            adView.AdViewDidClick = () =>
            {
                ADBehavior.instance.ADDidClick();
            };

            adView.AdViewWillLogImpression = () =>
            {
                AnalyticsHelper.ReportPDEvent("audience", adKey, "impression");
            };
            // Initiate a request to load an ad.
            adView.LoadAd();
            AnalyticsHelper.ReportPDEvent("audience", adKey, "request");
        }

        private void HideFBBanner()
        {
            // The null checks let Show and Hide be called before the first Load or after Destroy
            // with no effect.
            if (adView != null)
            {
                adView.SetVisible(false);
            }
        }

        private void ShowFBBanner()
        {
            if (adView != null)
            {
                adView.SetVisible(true);
            }
        }

        // 加载AD
        public void Load(GameObject gameObject)
        {
            // Dispatches on the type fixed at construction; gameObject is used only by the
            // Audience Network path, where the new view registers on it.
            if (adType == BannerADType.AdMobBanner)
            {
                LoadAdMobBanner();
            }
            else if (adType == BannerADType.FBBanner)
            {
                LoadFBBanner(gameObject);
            }
        }

        // 隐藏AD
        public void Hide()
        {
            if (adType == BannerADType.AdMobBanner)
            {
                HideAdMobBanner();
            }
            else if (adType == BannerADType.FBBanner)
            {
                HideFBBanner();
            }
        }

        // 显示AD
        public void Show()
        {
            if (adType == BannerADType.AdMobBanner)
            {
                ShowAdMobBanner();
            }
            else if (adType == BannerADType.FBBanner)
            {
                ShowFBBanner();
            }
        }

    }
}
