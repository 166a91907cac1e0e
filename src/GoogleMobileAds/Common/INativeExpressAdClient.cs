using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is native express ad client interface and it specifies what the
    /// NativeExpressAdView object needs from ad platform underneath if they want to build
    /// up dynamically.
    /// </summary>
    public interface INativeExpressAdClient
    {
        /// <summary>
        /// Creates an native express ad view with specified parameters.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID.</param>
        /// <param name="adSize">Size of the ad.</param>
        /// <param name="position">Position on the screen.</param>
        void CreateNativeExpressAdView(
            String adUnitId,
            AdSize adSize,
            AdPosition position);

        /// <summary>
        /// Creates a native express ad view with specified parameters.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID.</param>
        /// <param name="adSize">Size of the ad.</param>
        /// <param name="x">The CGPoint x value (the horizontal position of the ad).</param>
        /// <param name="y">The CGPoint y value (the vertical position of the ad).</param>
        void CreateNativeExpressAdView(
            String adUnitId,
            AdSize adSize,
            int x,
            int y);

        /// <summary>
        /// Loads an ad.
        /// </summary>
        /// <param name="request">The ad request.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Shows the ad.
        /// </summary>
        void ShowNativeExpressAdView();

        /// <summary>
        /// Hides the ad.
        /// </summary>
        void HideNativeExpressAdView();

        /// <summary>
        /// Destroys the native express ad view.
        /// </summary>
        void DestroyNativeExpressAdView();

        #region Native Express Ad Events Handlers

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
