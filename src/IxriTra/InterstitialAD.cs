/*
 * Wraps one interstitial placement that comes either from AdMob or from Audience Network, where
 * the Audience Network side is a standard interstitial or a native ad used in an interstitial
 * style. The constructor fixes the network, style and key. LoadAD then builds a fresh SDK object
 * for that network and style, wiring its events to this object's callbacks and to analytics
 * request, fill and impression reports. Load handlers stamp loadedTime and set isLoaded, which
 * IsValid combines with a 50-minute age limit. Show or ShowOnLoaded display the ad, and a close
 * event on an interstitial disposes its SDK object, so LoadAD must run again before the next show.
 */
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

namespace IxriTra
{
    ///<summary>
    ///FB 和 Admob 插屏广告
    ///</summary>
    public class InterstitialAD {
        private GoogleMobileAds.Api.InterstitialAd interstitialAdMob;
        private AudienceNetwork.InterstitialAd interstitialFB;
        /// <summary>
        /// Set by ShowOnLoaded when an immediate show fails. The AdMob and Audience Network
        /// interstitial load handlers read it, show once and clear it; the native load handler does
        /// not read it.
        /// </summary>
        private bool shouldShowOnLoaded;
        /// <summary>
        /// Time of the last successful load, compared against the 50-minute limit in
        /// IsCacheTimeValid.
        /// </summary>
        private System.DateTime loadedTime;
        /// <summary>
        /// Reset by LoadAD and set by every load handler. IsValid reads it only on the Audience
        /// Network paths; the AdMob path asks the SDK's IsLoaded instead.
        /// </summary>
        private bool isLoaded;

        public InterstitialAD(InterstitialADType type, string key, InterstitialADStyle style = InterstitialADStyle.Interstial) {
            ADType = type;
            ADKey = key;
            ADStyle = style;
        }

        /// <summary>
        /// Maps the integer codes from config: network 2 is AdMob, 1 is Audience Network, and any
        /// other value is Unknown. For Unknown, LoadAD and Show do nothing and IsValid is false.
        /// Key styles 2, 3 and 4 pick the native styles, and every other value picks the standard
        /// interstitial. The style is set even for AdMob, where loading ignores it. Example: (1,
        /// key, 3) yields an Audience Network native ad in FBNativeCenter style.
        /// </summary>
        public InterstitialAD(int adNetwork, string key, int keyStyle = 0) {
            InterstitialADType type = InterstitialADType.Unknown;
            if (adNetwork == 2) {
                type = InterstitialADType.AdMobInterstial;
            } else if (adNetwork == 1) {
                type = InterstitialADType.FBInterstial;
            }
            ADType = type;
            ADKey = key;

            if (keyStyle == 2) {
                ADStyle = InterstitialADStyle.FBNativeFull;
            } else if (keyStyle == 3) {
                ADStyle = InterstitialADStyle.FBNativeCenter;
            } else if (keyStyle == 4) {
                ADStyle = InterstitialADStyle.FBNativeCard;
            } else {
                ADStyle = InterstitialADStyle.Interstial;
            }
        }

        public InterstitialADType ADType { get; private set; }
        public InterstitialADStyle ADStyle { get; private set; }
        public string ADKey { get; private set; }
        public InterstitialADEventHandler OnADLoaded { get; set; }
        public InterstitialADEventHandler OnADFailedToLoad { get; set; }
        public InterstitialADEventHandler OnADClosed { get; set; }
        public InterstitialADEventHandler OnADOpening { get; set; }
        public NativeAD FBNativeAD { get; private set; }

        /// <summary>
        /// Only the two load callbacks are removed; OnADClosed and OnADOpening stay set.
        /// </summary>
        public void ClearCallbacks() {
            OnADLoaded = null;
            OnADFailedToLoad = null;
        }

        /// <summary>
        /// Each branch needs three things: the SDK object for the current type and style, a
        /// completed load, and a load younger than 50 minutes.
        /// </summary>
        public bool IsValid() {
            if (ADType == InterstitialADType.AdMobInterstial) {
                return interstitialAdMob != null && interstitialAdMob.IsLoaded() && IsCacheTimeValid();
            } else if (ADType == InterstitialADType.FBInterstial && ADStyle == InterstitialADStyle.Interstial) {
                return interstitialFB != null && isLoaded && IsCacheTimeValid();
            } else {
                // Reached by the native styles and also by Unknown. For Unknown, FBNativeAD is
                // never set, so the result is false.
                return FBNativeAD != null && isLoaded && IsCacheTimeValid();
            }
        }

        /// <summary>
        /// A strict limit: a load 49.9 minutes old passes, and one 50.0 minutes old fails.
        /// </summary>
        private bool IsCacheTimeValid() {
            return System.DateTime.Now.Subtract(loadedTime).TotalMinutes < 50;
        }

        public void LoadAD(GameObject gameObject, Button[] buttons) {
            // Cleared first so IsValid on the Audience Network paths stays false until this new
            // request reports back.
            isLoaded = false;
            switch (ADType)
            {
            case InterstitialADType.AdMobInterstial:
                LoadAdMob();
                break;
            case InterstitialADType.FBInterstial:
                LoadFBAD(gameObject, buttons);
                break;
            default:
                break;
            }
        }

        /// <summary>
        /// The standard style uses an SDK interstitial registered on gameObject. The three native
        /// styles load a NativeAD that also receives the clickable buttons.
        /// </summary>
        private void LoadFBAD(GameObject gameObject, Button[] buttons) {
            switch (ADStyle)
            {
                case InterstitialADStyle.Interstial:
                    LoadFBInterstial(gameObject);
                    break;
                case InterstitialADStyle.FBNativeCard:
                case InterstitialADStyle.FBNativeFull:
                case InterstitialADStyle.FBNativeCenter:
                    LoadFBNative(gameObject, buttons);
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Returns whether a show was issued, and Unknown type returns false. The outcome is logged
        /// together with the type.
        /// </summary>
        public bool Show() {
            bool result = false;
            if (ADType == InterstitialADType.AdMobInterstial) {
                result = ShowAdMob();
            } else if (ADType == InterstitialADType.FBInterstial) {
                result = ShowFacebook();
            }
            UnityEngine.Debug.Log("ad try to show " + ADType + " " + result);
            return result;
        }

        /// <summary>
        /// If nothing could be shown now, the flag makes the next successful AdMob or Audience
        /// Network interstitial load show itself. A successful show clears any earlier request.
        /// </summary>
        public void ShowOnLoaded() {
            shouldShowOnLoaded = !Show();
        }

        /// <summary>
        /// Creates a new AdMob interstitial on every call and reports the request right after
        /// starting the load. The handlers close over the local object, so they act on the instance
        /// they were attached to even if a later load replaces interstitialAdMob.
        /// </summary>
        private void LoadAdMob() {
            var interstitialAd = new GoogleMobileAds.Api.InterstitialAd(ADKey);
            AdRequest request = new AdRequest.Builder().Build();
            interstitialAd.LoadAd(request);
            AnalyticsHelper.ReportPDEvent("admob", ADKey, "request");

            // On fill, the handler records the time and flag and notifies the owner. It then
            // honors a pending ShowOnLoaded before reporting the fill.
            interstitialAd.OnAdLoaded += (sender, e) => {
                loadedTime = System.DateTime.Now;
                isLoaded = true;
                if (OnADLoaded != null) {
                    OnADLoaded(this);
                } 
                if (shouldShowOnLoaded) {
                    shouldShowOnLoaded = false;
                    interstitialAd.Show();
                }
                AnalyticsHelper.ReportPDEvent("admob", ADKey, "fill");
            };

            interstitialAd.OnAdFailedToLoad += (sender, e) => {
                if (OnADFailedToLoad != null) {
                    OnADFailedToLoad(this);
                }
            };

            // After the owner hears of the close, the SDK object is destroyed and the field
            // cleared. ShowAdMob and IsValid then return false until LoadAD runs again.
            interstitialAd.OnAdClosed += (sender, e) => {
                if (OnADClosed != null) {
                    OnADClosed(this);
                }
                interstitialAd.Destroy();
                interstitialAdMob = null;
            };

            // Opening is reported to analytics as the impression.
            interstitialAd.OnAdOpening += (sender, e) => {
                if (OnADOpening != null) {
                    OnADOpening(this);
                }
                AnalyticsHelper.ReportPDEvent("admob", ADKey, "impression");
            };
            interstitialAdMob = interstitialAd;
        }

        /// <summary>
        /// Same flow as LoadAdMob but for Audience Network. Here the object is registered with
        /// gameObject, and every handler is assigned before LoadAd starts the request.
        /// </summary>
        private void LoadFBInterstial(GameObject gameObject) {
            var interstitialAd = new AudienceNetwork.InterstitialAd(ADKey);
            interstitialAd.Register(gameObject);
            interstitialAd.InterstitialAdDidLoad = () => {
                loadedTime = System.DateTime.Now;
                isLoaded = true;
                if (OnADLoaded != null) {
                    OnADLoaded(this);
                }
                if (shouldShowOnLoaded) {
                    shouldShowOnLoaded = false;
                    interstitialAd.Show();
                }
                AnalyticsHelper.ReportPDEvent("audience", ADKey, "fill");
            };
            interstitialAd.InterstitialAdDidFailWithError = (error) => {
                if (OnADFailedToLoad != null) {
                    OnADFailedToLoad(this);
                }
            };
            interstitialAd.InterstitialAdWillLogImpression = () => {
                if (OnADOpening != null) {
                    OnADOpening(this);
                }
                AnalyticsHelper.ReportPDEvent("audience", ADKey, "impression");
            };
            // Disposes and clears the field after the close callback, so ShowFacebook returns
            // false for this style until the next load.
            interstitialAd.InterstitialAdDidClose = () => {
                if (OnADClosed != null) {
                    OnADClosed(this);
                }
                interstitialAd.Dispose();
                interstitialFB = null;
            };
            interstitialAd.LoadAd();
            AnalyticsHelper.ReportPDEvent("audience", ADKey, "request");
            interstitialFB = interstitialAd;
        }

        /// <summary>
        /// Native styles forward load, failure and impression from NativeAD. There is no close
        /// event here, and the load handler does not act on shouldShowOnLoaded. FBNativeAD is
        /// replaced on each load.
        /// </summary>
        private void LoadFBNative(GameObject gameObject, Button[] buttons) {
            var nativeAD = new NativeAD(ADKey);
            nativeAD.OnADLoaded = () => {
                loadedTime = System.DateTime.Now;
                isLoaded = true;
                if (OnADLoaded != null) {
                    OnADLoaded(this);
                }
            };
            nativeAD.OnADFailedToLoad = () => {
                if (OnADFailedToLoad != null) {
                    OnADFailedToLoad(this);
                }
            };
            nativeAD.OnADWillLogImpression = () => {
                if (OnADOpening != null) {
                    OnADOpening(this);
                }
            };
            nativeAD.LoadAD(gameObject, buttons);
            FBNativeAD = nativeAD;
        }

        /// <summary>
        /// Checks the SDK's own loaded state but not the cache age, so an AdMob ad older than 50
        /// minutes can still be shown here.
        /// </summary>
        private bool ShowAdMob() {
            if (interstitialAdMob != null && interstitialAdMob.IsLoaded()) {
                interstitialAdMob.Show();
                return true;
            }
            return false;
        }

        private bool ShowFacebook() {
            if (ADStyle == InterstitialADStyle.Interstial) {
                // Only a non-null object is required. The SDK's IsValid result is logged but not
                // tested before Show.
                if (interstitialFB != null) {
                    UnityEngine.Debug.Log("ad(FB) is shown, and it's valid " + interstitialFB.IsValid());
                    interstitialFB.Show();
                    return true;
                }
            } else if (ADStyle == InterstitialADStyle.FBNativeFull || ADStyle == InterstitialADStyle.FBNativeCenter || ADStyle == InterstitialADStyle.FBNativeCard) {
                // Native styles report success without displaying anything from this method.
                return true;
            }
            return false;
        }
    }
}
