/*
 * Wraps an Android Java purchase object so that both the product id lookup and the resolution
 * report are forwarded as JNI method calls on it.
 */
using UnityEngine;
using GoogleMobileAds;
using GoogleMobileAds.Api;

namespace GoogleMobileAds.Android
{
    internal class CustomInAppPurchase : ICustomInAppPurchase
    {
        private AndroidJavaObject purchase;

        public CustomInAppPurchase(AndroidJavaObject purchase)
        {
            this.purchase = purchase;
        }

        public string ProductId
        {
            get { return purchase.Call<string>("getProductId"); }
        }

        public void RecordResolution(PurchaseResolutionType resolution)
        {
            // The Java method receives the enum's underlying integer value.
            purchase.Call("recordResolution", (int) resolution);
        }
    }
}
