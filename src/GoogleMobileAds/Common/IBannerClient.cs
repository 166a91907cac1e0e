using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is banner client interface and it specifies what the BannerView object
    /// need from ad platform underneath if they want to build up dynamically.
    /// </summary>
    public interface IBannerClient
    {
        /// <summary>
        /// Creates a banner view with specified parameters.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID.</param>
        /// <param name="adSize">Size of the ad.</param>
        /// <param name="position">Position on the screen.</param>
        void CreateBannerView(
            String adUnitId,
            AdSize adSize,
            AdPosition position);

        /// <summary>
        /// Creates a banner view with specified parameters.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID.</param>
        /// <param name="adSize">Size of the ad.</param>
        /// <param name="x">The CGPoint x value (the horizontal position of the ad).</param>
        /// <param name="y">The CGPoint y value (the vertical position of the ad).</param>
        void CreateBannerView(
            String adUnitId,
            AdSize adSize,
            int x,
            int y);

        /// <summary>
        /// Loads an ad.
        /// </summary>
        /// <param name="request">A request which specifies the targeting
        /// properties for an ad.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the ad.
        /// </summary>
        void ShowBannerView();

        /// <summary>
        /// Hides the ad.
        /// </summary>
        void HideBannerView();

        /// <summary>
        /// Destroys the ad.
        /// </summary>
        void DestroyBannerView();

        #region Banner Events Handlers

        /// <summary>
        /// Called when an ad request has successfully loaded.
        /// </summary>
        event EventHandler<EventArgs> OnAdLoaded;

        /// <summary>
        /// Called when an ad request failed to load.
        /// </summary>
        event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;

        /// <summary>
        /// Called when an ad is clicked.
        /// </summary>
        event EventHandler<EventArgs> OnAdOpening;

        /// <summary>
        /// Called when the user is about to return to the app after tapping on an ad.
        /// </summary>
        event EventHandler<EventArgs> OnAdClosed;

        /// <summary>
        /// Called when the user is about to leave the app.
        /// </summary>
        event EventHandler<EventArgs> OnAdLeavingApplication;

        #endregion
    }
}
