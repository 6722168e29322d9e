/// <summary>
/// Ad click callback, plus enums naming advert layout styles and ad networks.
/// </summary>
public delegate void ADBehaviorADDidClick ();
public enum ADKeyStyleType {
    None,
    Interstitial,
    FullNativePage,
    CenterNativePage,
    CardNativePage
}
public enum ADNetworkType {
    None,
    AudienceNetwork,
    Admob,
}
