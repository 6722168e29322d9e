/*
 * Runs a static waterfall of rewarded video ads. Config entries are sorted by ascending priority
 * and tried one at a time: a failure moves on to the next, and OnADFailedToLoad fires when none
 * remain. Each attempt reassigns the static callbacks of AdMobRewardVideoAD or FBRewardVideoAD, so
 * only the latest attempt's handlers are active for that network. All state lives in static
 * fields, so there is a single waterfall at a time. ShowVideoAD plays the first successfully
 * loaded ad and marks it Shown.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace IxriTra
{
    public class RewardVideoAD {
        private static AD[] ads;
        /// <summary>
        /// One status per sorted entry, in the same order as ads. Entries never attempted keep
        /// ADStatus's default value.
        /// </summary>
        private static List<ADStatus> adStatuses;
        private static int currentADIndex;

        public static ADEventHandler OnADRewarded { get; set; }
        public static ADEventHandler OnADClosed { get; set; }
        public static ADEventHandler OnADLoaded { get; set; }
        public static ADEventHandler OnADFailedToLoad { get; set; }

        public static void LoadVideoAD(ADConfig adConfig, GameObject gameObject) {
            // A call made while any entry is Loading returns without any callback.
            if (IsLoadingAD()) {
                return;
            }
            // A null or empty config fails at once and leaves earlier state untouched.
            if (adConfig == null || adConfig.ads == null || adConfig.ads.Length <= 0) {
                if (OnADFailedToLoad != null) {
                    OnADFailedToLoad();
                }
                return;
            }
            ads = adConfig.ads.OrderBy(key => key.priority).ToArray();
            // Discards all previous statuses along with the previous entries.
            adStatuses = new List<ADStatus>(new ADStatus[ads.Length]);
            currentADIndex = 0;
            LoadCurrentAD(gameObject);
        }

        public static void ShowVideoAD() {
            if (ads == null) {
                return;
            }

            for (int i = 0; i < ads.Length; i++) {
                if (adStatuses[i] == ADStatus.LoadSuccess) {
                    if (ads[i].ad_network == 2) {
                        AdMobRewardVideoAD.ShowVideoAD();
                    } else if (ads[i].ad_network == 1) {
                        FBRewardVideoAD.ShowVideoAD();
                    }
                    // Marking the ad Shown keeps it from being shown twice. The next call moves on
                    // to another LoadSuccess entry, if any.
                    adStatuses[i] = ADStatus.Shown;
                    AppEventsUtil.logEvent("see_video");
                    break;
                }
            }
        }

        public static bool IsLoadingAD() {
            if (adStatuses != null) {
                foreach (ADStatus status in adStatuses) {
                    if (status == ADStatus.Loading) {
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsLoaded() {
            if (adStatuses != null) {
                foreach (ADStatus status in adStatuses) {
                    if (status == ADStatus.LoadSuccess) {
                        return true;
                    }
                }
            }
            return false;
        }

        private static void LoadCurrentAD(GameObject gameObject) {
            // Network 2 is AdMob and 1 is Audience Network. Any other value is skipped, and its
            // status stays at the default.
            AD ad = ads[currentADIndex];
            if (ad.ad_network == 2) {
                LoadAdMob(ad, gameObject);
            } else if (ad.ad_network == 1) {
                LoadFacebook(ad, gameObject);
            } else {
                LoadNextAD(gameObject);
            }
        }

        /// <summary>
        /// Example with three entries where the first two fail: indexes 0 and 1 each call this, and
        /// index 2 then loads. If that also fails, currentADIndex becomes 3 and OnADFailedToLoad
        /// fires.
        /// </summary>
        private static void LoadNextAD(GameObject gameObject) {
            currentADIndex++;
            if (currentADIndex < ads.Length) {
                LoadCurrentAD(gameObject);
            } else if (OnADFailedToLoad != null) {
                OnADFailedToLoad();
            }
        }

        private static void LoadAdMob(AD ad, GameObject gameObject) {
            // The index is captured so the handlers update this attempt's slot even after
            // currentADIndex moves on.
            int index = currentADIndex;
            AdMobRewardVideoAD.OnADLoaded = () => {
                adStatuses[index] = ADStatus.LoadSuccess;
                if (OnADLoaded != null) {
                    OnADLoaded();
                }
                Debug.Log("AdMob reward video ad is loaded");
            };
            AdMobRewardVideoAD.OnADFailedToLoad = () => {
                adStatuses[index] = ADStatus.LoadFailure;
                LoadNextAD(gameObject);
                Debug.Log("AdMob reward video ad is failed");
            };
            AdMobRewardVideoAD.OnADClosed = () => {
                if (OnADClosed != null) {
                    OnADClosed();
                }
                Debug.Log("AdMob reward video ad is closed");
            };
            AdMobRewardVideoAD.OnADRewarded = () => {
                if (OnADRewarded != null) {
                    OnADRewarded();
                }
                Debug.Log("AdMob reward video ad is rewarded");
            };
            // The status is set before the request starts so IsLoadingAD blocks overlapping
            // LoadVideoAD calls.
            adStatuses[index] = ADStatus.Loading;
            AdMobRewardVideoAD.LoadVideoAD(ad.key);
            Debug.Log("AdMob reward video ad is loading");
        }

        private static void LoadFacebook(AD ad, GameObject gameObject) {
            int index = currentADIndex;
            FBRewardVideoAD.OnADLoaded = () => {
                adStatuses[index] = ADStatus.LoadSuccess;
                if (OnADLoaded != null) {
                    OnADLoaded();
                }
                Debug.Log("FB reward video ad is loaded");
            };
            FBRewardVideoAD.OnADFailedToLoad = () => {
                adStatuses[index] = ADStatus.LoadFailure;
                LoadNextAD(gameObject);
                Debug.Log("FB reward video ad is failed");
            };
            FBRewardVideoAD.OnADClosed = () => {
                if (OnADClosed != null) {
                    OnADClosed();
                }
                Debug.Log("FB reward video ad is closed");
            };
            FBRewardVideoAD.OnADRewarded = () => {
                if (OnADRewarded != null) {
                    OnADRewarded();
                }
                Debug.Log("FB reward video ad is rewarded");
            };
            adStatuses[index] = ADStatus.Loading;
            FBRewardVideoAD.LoadVideoAD(ad.key, gameObject);
            Debug.Log("FB reward video ad is loading");
        }
    }
}
