/*
 * Interstitial types: a handler that passes the InterstitialAD, styles numbered from 1 so that the
 * default 0 names no style, and network kinds.
 */
using GoogleMobileAds.Api;

namespace IxriTra
{
    public delegate void InterstitialADEventHandler(InterstitialAD interstitialAD);

    public enum InterstitialADStyle
    {
        Interstial = 1,
        FBNativeFull = 2,
        FBNativeCenter = 3,
        FBNativeCard = 4
    }

    public enum InterstitialADType
    {
        Unknown,
        AdMobInterstial,
        FBInterstial
    }
}
