namespace GoogleMobileAds.Api
{
    /// <summary>
    /// An enum for the different native ad template types.
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// CustomTemplate is the only member, and therefore the default.
        /// </summary>
        CustomTemplate,
    }
}
