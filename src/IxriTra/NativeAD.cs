/*
 * Wraps one Audience Network native ad. LoadAD creates the SDK object, forwards its load, failure,
 * impression and click events to this object's callbacks, and reports request, fill and impression
 * to analytics. It also registers a game object and its clickable buttons for impression tracking.
 * The other members read the current SDK object's content. When there is none, before the first
 * LoadAD or after Dispose, they return null, or false for IsValid.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using AudienceNetwork;

namespace IxriTra
{
    public class NativeAD {
        private AudienceNetwork.NativeAd audienceAD;

        public NativeAD(string placementID) {
            this.ADKey = placementID;
        }

        public string ADKey { get; private set; }
        public ADEventHandler OnADLoaded { get; set; }
        public ADEventHandler OnADFailedToLoad { get; set; }
        public ADEventHandler OnADWillLogImpression { get; set; }
        public ADEventHandler OnADClicked { get; set; }

        /// <summary>
        /// Each call replaces audienceAD with a new object before loading starts, so the getters
        /// read the new ad even before it has loaded. Handlers and registration are set before
        /// LoadAd issues the request.
        /// </summary>
        public void LoadAD(GameObject gameObject, params Button[] clickableButtons) {
            AudienceNetwork.NativeAd nativeAd = new AudienceNetwork.NativeAd(this.ADKey);
            audienceAD = nativeAd;
            nativeAd.NativeAdDidLoad = () => {
                if (OnADLoaded != null) {
                    OnADLoaded();
                }
                AnalyticsHelper.ReportPDEvent("audience", ADKey, "fill");
            };
            nativeAd.NativeAdDidFailWithError = (error) => {
                if (OnADFailedToLoad != null) {
                    OnADFailedToLoad();
                }
            };
            nativeAd.NativeAdWillLogImpression = () => {
                if (OnADWillLogImpression != null) {
                    OnADWillLogImpression();
                }
                AnalyticsHelper.ReportPDEvent("audience", ADKey, "impression");
            };
            nativeAd.NativeAdDidClick = () => {
                if (OnADClicked != null) {
                    OnADClicked();
                }
            };
            nativeAd.RegisterGameObjectForImpression(gameObject, clickableButtons);
            nativeAd.LoadAd();
            AnalyticsHelper.ReportPDEvent("audience", ADKey, "request");
        }

        public bool IsValid() {
            return audienceAD == null ? false : audienceAD.IsValid();
        }

        /// <summary>
        /// Clearing the field makes later calls do nothing and makes the getters return null.
        /// </summary>
        public void Dispose() {
            if (audienceAD != null) {
                audienceAD.Dispose();
                audienceAD = null;
            }
        }

        public string IconImageURL() {
            return audienceAD == null ? null : audienceAD.IconImageURL;
        }

        public Sprite IconImage() {
            return audienceAD == null ? null : audienceAD.IconImage;
        }

        /// <summary>
        /// Returns null rather than an empty enumerator when no ad is present.
        /// </summary>
        public IEnumerator LoadIconImage(string url) {
            return audienceAD == null ? null : audienceAD.LoadIconImage(url);
        }

        public string CoverImageURL() {
            return audienceAD == null ? null : audienceAD.CoverImageURL;
        }

        public Sprite CoverImage() {
            return audienceAD == null ? null : audienceAD.CoverImage;
        }

        public IEnumerator LoadCoverImage(string url) {
            return audienceAD == null ? null : audienceAD.LoadCoverImage(url);
        }

        public string Title() {
            return audienceAD == null ? null : audienceAD.Title;
        }

        public string SocialContext() {
            return audienceAD == null ? null : audienceAD.SocialContext;
        }

        public string CallToAction() {
            return audienceAD == null ? null : audienceAD.CallToAction;
        }
    }
}
