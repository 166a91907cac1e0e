using GoogleMobileAds.Api;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is Ads client interface and it specifies what the Ads
    /// needs from ad platform underneath if they want to build up dynamically.
    /// </summary>
    public interface IMobileAdsClient
    {
        /// <summary>
        /// Takes the app id, not an ad unit id like the other clients.
        /// </summary>
        void Initialize(string appId);
    }
}
