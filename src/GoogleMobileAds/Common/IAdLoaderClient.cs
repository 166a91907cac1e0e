using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is AdLoader client interface and it specifies what the AdLoader
    /// needs from ad platform underneath if they want to build up dynamically.
    /// </summary>
    public interface IAdLoaderClient
    {
        // AdLoader Events Handlers Regarding Loading Ad.
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called if a custom native ad has been loaded and is ready to display.
        /// </summary>
        event EventHandler<CustomNativeEventArgs> OnCustomNativeTemplateAdLoaded;

        /// <summary>
        /// Loads an ad.
        /// </summary>
        /// <param name="request">A request which specifies the targeting
        /// properties for an ad.</param>
        void LoadAd(AdRequest request);
    }
}
