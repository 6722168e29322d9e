/*
 * Manages a priority-ordered group of interstitials, each wrapped in an InterstitialAD, and
 * reports one loaded or failed outcome for the group. Config entries are sorted by ascending
 * priority and loaded in one of three modes: only the first entry, one at a time falling through
 * on failure, or all at once. The ads and adStatuses lists are filled in parallel, and each
 * callback writes to the index it captured. In the sequence and concurrency modes, ADFinishLoading
 * settles the outcome, fires OnADLoaded once with the best ready ad and honors ShowOnLoaded.
 * ShowAD and IsValid pick the first loaded ad in priority order.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace IxriTra
{
    public class MultiInterstitialAD {
        private AD[] adconfigs;
        private List<InterstitialAD> ads;
        private List<ADStatus> adStatuses;
        /// <summary>
        /// Lets OnADLoaded fire at most once per instance in the sequence and concurrency modes;
        /// nothing resets it.
        /// </summary>
        private bool loadedHandlerCalled;
        /// <summary>
        /// Set by ShowOnLoaded when nothing could be shown. ADFinishLoading calls ShowAD when the
        /// group first counts as loaded.
        /// </summary>
        private bool shouldShowOnLoaded;
        private ADLoadType loadType;
        /// <summary>
        /// Next config position for sequence mode. It starts at 0 and moves forward only on
        /// failures.
        /// </summary>
        private int currentADIndex;

        /// <summary>
        /// The integer load_type from config is cast straight to ADLoadType.
        /// </summary>
        public MultiInterstitialAD(ADConfig adConfig) : this(adConfig.ads, (ADLoadType)adConfig.load_type){
        }

        public MultiInterstitialAD(AD[] adKeys, ADLoadType loadType = ADLoadType.Concurrency) {
            // OrderBy is stable and ascending, so lower priority values load and show first, and
            // equal values keep config order.
            adconfigs = adKeys.OrderBy(key => key.priority).ToArray();
            ads = new List<InterstitialAD>();
            adStatuses = new List<ADStatus>();
            this.loadType = loadType;
        }

        public InterstitialADEventHandler OnSomeADLoaded { get; set; }
        public InterstitialADEventHandler OnADLoaded { get; set; }
        public InterstitialADEventHandler OnADFailedToLoad { get; set; }
        public InterstitialADEventHandler OnADClosed { get; set; }
        /// <summary>
        /// Read inside the impression handlers at the moment the impression happens, so the value
        /// set at that time is the one reported.
        /// </summary>
        public int LogViewID { get; set; }

        public void ClearCallbacks() {
            OnSomeADLoaded = null;
            OnADLoaded = null;
            OnADFailedToLoad = null;
            OnADClosed = null;
        }

        public bool IsValid() {
            return LoadedInterstitialAD() != null;
        }

        public void LoadAD(GameObject gameObject, Button[] buttons = null) {
            if (loadType == ADLoadType.Single) {
                LoadSingleAD(gameObject, buttons);
            } else if (loadType == ADLoadType.Sequence) {
                LoadADSequently(gameObject, buttons);
            } else if (loadType == ADLoadType.Concurrency) {
                LoadADConcurrently(gameObject, buttons);
            }
        }

        /// <summary>
        /// Tries loaded ads in priority order and stops at the first whose Show succeeds.
        /// InterstitialAD.Show does not check the cache age, and native-style entries always count
        /// as shown.
        /// </summary>
        public bool ShowAD() {
            for (int i = 0; i < adStatuses.Count; i++) {
                if (adStatuses[i] == ADStatus.LoadSuccess && ads[i].Show()) {
                    Debug.Log("AD " + i + " is shown");
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Unlike ShowAD, this also applies each ad's 50-minute limit through
        /// InterstitialAD.IsValid.
        /// </summary>
        public InterstitialAD LoadedInterstitialAD() {
            for (int i = 0; i < adStatuses.Count; i++) {
                if (adStatuses[i] == ADStatus.LoadSuccess && ads[i].IsValid()) {
                    return ads[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Records a pending show only when no ad could be shown right now.
        /// </summary>
        public void ShowOnLoaded() {
            shouldShowOnLoaded = !ShowAD();
        }

        /// <summary>
        /// Loads only the first sorted entry and reports its result directly rather than through
        /// ADFinishLoading. In this mode shouldShowOnLoaded and loadedHandlerCalled are unused, and
        /// OnSomeADLoaded and OnADLoaded both fire on every load. Its impression report passes 1 as
        /// the last argument.
        /// </summary>
        private void LoadSingleAD(GameObject gameObject, Button[] buttons) {
            if (adconfigs.Length > 0) {
                AD adconfig = adconfigs[0];
                InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
                ad.OnADLoaded = (a) => {
                    adStatuses[0] = ADStatus.LoadSuccess;
                    if (OnSomeADLoaded != null) {
                        OnSomeADLoaded(ad);
                    }
                    if (OnADLoaded != null) {
                        OnADLoaded(ad);
                    }
                };
                ad.OnADFailedToLoad = (a) => {
                    adStatuses[0] = ADStatus.LoadFailure;
                    if (OnADFailedToLoad != null) {
                        OnADFailedToLoad(ad);
                    }
                };
                ad.OnADClosed = (a) => {
                    if (OnADClosed != null) {
                        OnADClosed(ad);
                    }
                };
                // Impressions are reported only for Audience Network ads, native styles included,
                // since only ADType is checked.
                if (ad.ADType == InterstitialADType.FBInterstial)
                {
                    ad.OnADOpening = a =>
                    {
                        AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, 1);
                    };
                }
                ads.Add(ad);
                adStatuses.Add(ADStatus.Loading);
                ad.LoadAD(gameObject, buttons);
            }
        }

        /// <summary>
        /// Loads the entry at currentADIndex. On failure it advances and recurses, so at most one
        /// ad loads at a time, and a success stops the chain. Impression reports pass the
        /// zero-based index.
        /// </summary>
        private void LoadADSequently(GameObject gameObject, Button[] buttons) {
            if (currentADIndex < adconfigs.Length) {
                int index = currentADIndex;
                AD adconfig = adconfigs[index];
                InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
                ad.OnADLoaded = (a) => {
                    Debug.Log("AD " + index + " is loaded");
                    adStatuses[index] = ADStatus.LoadSuccess;
                    if (OnSomeADLoaded != null) {
                        OnSomeADLoaded(ad);
                    }
                    ADFinishLoading(ad);
                };
                ad.OnADFailedToLoad = (a) => {
                    Debug.Log("AD " + index + " load failed");
                    adStatuses[index] = ADStatus.LoadFailure;
                    // The next entry is added as Loading before ADFinishLoading runs, so the group
                    // waits for it. Only when the last entry fails is nothing added, and the
                    // failure is reported. Example with 3 entries: failures at 0 and 1 each start
                    // the next load, and a failure at 2 ends with OnADFailedToLoad.
                    this.currentADIndex++;
                    LoadADSequently(gameObject, buttons);
                    this.ADFinishLoading(ad);
                };
                if (ad.ADType == InterstitialADType.FBInterstial)
                {
                    ad.OnADOpening = a =>
                    {
                        AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, index);
                    };
                }
                ad.OnADClosed = (a) => {
                    if (OnADClosed != null) {
                        OnADClosed(ad);
                    }
                };
                ads.Add(ad);
                adStatuses.Add(ADStatus.Loading);
                ad.LoadAD(gameObject, buttons);
            }
        }

        /// <summary>
        /// Starts every entry at once. Impression reports pass index + 1, so the third entry
        /// reports 3.
        /// </summary>
        private void LoadADConcurrently(GameObject gameObject, Button[] buttons) {
            for (int i = 0; i < adconfigs.Length; i++) {
                int index = i;
                AD adconfig = adconfigs[i];
                InterstitialAD ad = new InterstitialAD(adconfig.ad_network, adconfig.key, adconfig.key_style);
                ad.OnADLoaded = (a) => {
                    Debug.Log("AD " + index + " is loaded");
                    adStatuses[index] = ADStatus.LoadSuccess;
                    if (OnSomeADLoaded != null) {
                        OnSomeADLoaded(ad);
                    }
                    ADFinishLoading(ad);
                };
                ad.OnADFailedToLoad = (a) => {
                    Debug.Log("AD " + index + " load failed");
                    adStatuses[index] = ADStatus.LoadFailure;
                    ADFinishLoading(ad);                   
                };
                if (ad.ADType == InterstitialADType.FBInterstial)
                {
                    ad.OnADOpening = a =>
                    {
                        AnalyticsHelper.ReportPDOnImpression(adconfig.key, LogViewID, index + 1);
                    };
                }
                ad.OnADClosed = (a) => {
                    if (OnADClosed != null) {
                        OnADClosed(ad);
                    }
                };
                ads.Add(ad);
                adStatuses.Add(ADStatus.Loading);
                ad.LoadAD(gameObject, buttons);
                Debug.Log("AD " + index + " is loading");
            }
        }

        /// <summary>
        /// Scans in priority order: an earlier entry still loading means wait, the first success
        /// wins, and only all failures report failure. Example: [Loading, LoadSuccess, LoadFailure]
        /// waits. When entry 0 then fails, [LoadFailure, LoadSuccess, LoadFailure] fires OnADLoaded
        /// with ads[1]. The failure callback receives the ad whose callback triggered this call.
        /// </summary>
        private void ADFinishLoading(InterstitialAD ad) {
            for (int i = 0; i < adStatuses.Count; i++) {
                if (adStatuses[i] == ADStatus.Loading) {
                    return;
                } else if (adStatuses[i] == ADStatus.LoadSuccess) {
                    if (!loadedHandlerCalled) {
                        loadedHandlerCalled = true;
                        if (OnADLoaded != null) {
                            OnADLoaded(ads[i]);
                        }
                        if (shouldShowOnLoaded) {
                            ShowAD();
                        }
                    }
                    return;
                }
            }
            if (OnADFailedToLoad != null) {
                OnADFailedToLoad(ad);
            }
        }
    }
}
