/*
 * CustomTemplate is the only member and also the default, value 0.
 */
namespace GoogleMobileAds.Api
{
    /// <summary>
    ///  An enum for the different native ad types a publisher can request.
    /// </summary>
    public enum NativeAdType
    {
        CustomTemplate
    }
}
