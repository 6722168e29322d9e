/*
 * Outcomes a custom in-app purchase can resolve to, including cancellation.
 */
namespace GoogleMobileAds.Api {
    public enum PurchaseResolutionType {
        Failure,
        Success,
        Cancelled,
        InvalidProduct
    }
}
