namespace GoogleMobileAds.Api
{
    /// <summary>
    /// Represents type of a native ad Google's server can return. 
    /// </summary>
    public enum NativeAdType
    {
        /// <summary>
        /// CustomTemplate ad format which is quite generic and customizable.
        /// </summary>
        CustomTemplate = 0
    }
}
