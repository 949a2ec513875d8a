/*
 * Enums for the ad plugin: a native ad type with one custom-template value, and gender values for
 * an ad request.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    /// The type of native ad.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// A native ad with a custom layout.
        /// </summary>
        CustomTemplate,
    }

    /// <summary>
    /// An enum for use with the Gender property of the AdRequest.
    /// </summary>
    public enum Gender
    {
        Unknown,
        Male,
        Female,
    }
}
