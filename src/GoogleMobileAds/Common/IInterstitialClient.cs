using GoogleMobileAds.Api;
using System;

namespace GoogleMobileAds.Common
{
    /// <summary>
    /// This interface is interstitial client interface and it specifies what the
    /// InterstitialAd object needs from ad platform underneath if they want to build up dynamically.
    /// </summary>
    public interface IInterstitialClient
    {
        /// <summary>
        /// Creates an interstitial ad.
        /// </summary>
        /// <param name="adUnitId">The ad unit ID.</param>
        void CreateInterstitialAd(String adUnitId);

        /// <summary>
        /// Loads an ad.
        /// </summary>
        /// <param name="request">The ad request.</param>
        void LoadAd(AdRequest request);

        /// <summary>
        /// Returns if the interstitial ad has been loaded.
        /// </summary>
        bool IsLoaded();

        /// <summary>
        /// Shows the interstitial ad.
        /// </summary>
        void ShowInterstitial();

        /// <summary>
        /// Destroys the interstitial ad.
        /// </summary>
        void DestroyInterstitial();

        #region Events Handlers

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
