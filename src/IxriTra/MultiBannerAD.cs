/*
 * Keeps a set of banner ads built, in config order, from the config entries whose key_style is 1
 * or 2, and tracks a load status for each in a parallel list. Show and Hide act on the first
 * banner whose load succeeded. When Show is called before any banner is ready, the showing flag
 * makes the load callbacks call Show once loading settles. SwitchNext hides and destroys the whole
 * set, then rebuilds it from the same config and loads it again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using GoogleMobileAds.Api;

namespace IxriTra
{
    public class MultiBannerAD {
        private ADConfig adConfig;
        private List<BannerAD> banners;
        private List<ADStatus> adStatuses;
        /// <summary>
        /// Set by Show and cleared by Hide, and Init does not reset it. After SwitchNext it is
        /// false, so the new set stays hidden after loading until Show is called.
        /// </summary>
        private bool showing;
        private bool loaded;

        public MultiBannerAD(ADConfig adConfig) {
            this.adConfig = adConfig;
            Init();
        }

        private void Init() {
            banners = new List<BannerAD>();
            adStatuses = new List<ADStatus>();
            loaded = false;
            foreach (AD ad in adConfig.ads) {
                if (ad.key_style == 1 || ad.key_style == 2) {
                    // Captured before Add so the index matches this banner's position in both
                    // banners and adStatuses.
                    int index = banners.Count;
                    var bannerView = new BannerAD(ad);
                    bannerView.loadedHandler = () => {
                        this.OnADLoaded(index, bannerView);
                    };
                    bannerView.failedHandler = () => {
                        this.OnADLoadFailed(index, bannerView);
                    };
                    banners.Add(bannerView);
                    adStatuses.Add(ADStatus.Loading);
                }
            }
        }

        private void OnADLoaded(int index, BannerAD bannerView) {
            // Guards against callbacks that arrive after ClearADs has emptied the lists.
            if (index < adStatuses.Count) {
                adStatuses[index] = ADStatus.LoadSuccess;
            }
            // Once loaded is true, later callbacks only update status and never show again.
            if (!loaded) {
                loaded = this.CheckLoaded();
                if (loaded && showing) {
                    Show();
                }
            }
        }

        private void OnADLoadFailed(int index, BannerAD bannerView) {
            if (index < adStatuses.Count) {
                adStatuses[index] = ADStatus.LoadFailure;
            }
            if (!loaded) {
                loaded = this.CheckLoaded();
                if (loaded && showing) {
                    Show();
                }
            }
        }

        public void Load(GameObject gameObject) {
            foreach (BannerAD bannerView in banners) {
                bannerView.Load(gameObject);
            }
        }

        public void ClearADs() {
            foreach (BannerAD bannerView in banners) {
                bannerView.Destroy();
            }
            banners.Clear();
            adStatuses.Clear();
        }

        public void SwitchNext(GameObject gameObject) {
            Hide();
            ClearADs();
            Init();
            Load(gameObject);
        }

        public void Show() {
            BannerAD currentBanner = GetCurrentBanner();
            if (currentBanner != null) {
                Debug.Log("banner show: " + currentBanner.adKey);
                currentBanner.Show();
            }
            showing = true;
        }

        public void Hide() {
            BannerAD currentBanner = GetCurrentBanner();
            if (currentBanner != null) {
                Debug.Log("banner hide: " + currentBanner.adKey);
                currentBanner.Hide();
            }
            showing = false;
        }

        private BannerAD GetCurrentBanner() {
            for (int i = 0; i < adStatuses.Count; i++) {
                if (adStatuses[i] == ADStatus.LoadSuccess && i < banners.Count) {
                    return banners[i];
                }
            }
            return null;
        }

        /// <summary>
        /// Walks the list in order. A Loading entry ahead of any success means wait, so an earlier
        /// banner keeps priority. Example: [LoadFailure, LoadSuccess, Loading] gives true,
        /// [Loading, LoadSuccess] gives false, and all failures give false.
        /// </summary>
        private bool CheckLoaded() {
            for (int i = 0; i < adStatuses.Count; i++) {
                if (adStatuses[i] == ADStatus.Loading) {
                    return false;
                }
                if (adStatuses[i] == ADStatus.LoadSuccess) {
                    return true;
                }
            }
            return false;
        }
    }
}
