/*
 * Gender values for ad targeting, with Unknown as the default zero value.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Gender options for targeting.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female
    }
}
