using System;
using System.Collections.Generic;
using StandIn.Ads;
using UnityEngine;

/// <summary>
/// Runs the ads of the game: interstitials through its ad provider, rewarded videos through the video
/// network, which keeps one video loaded. Created on first use.
/// </summary>
public class AdsManager
{
	static readonly string ksRewardedVideoPlacement = GameGlobals.unityAdsRewardedVideoPlacementId;

	static AdsManager msInstance;

	public static AdsManager Instance
	{
		get
		{
			if (msInstance == null)
				msInstance = new AdsManager(new AdNetworkProvider());
			return msInstance;
		}
	}

	/// <summary>
	/// Skips the next interstitial, e.g. right after the player was rewarded for watching a video.
	/// </summary>
	public static void DenyNextAd()
	{
		Instance.mDenyNextAd = true;
	}

	IAdProvider mProvider;
	bool mDenyNextAd;
	bool mShowingAd;

	AdsManager(IAdProvider provider)
	{
		mProvider = provider;
		mProvider.Init(this, new Dictionary<string, object>());
		CacheRewardedVideo();
	}

	/// <summary>
	/// True while an ad covers the game.
	/// </summary>
	public static bool IsShowingAd { get { return msInstance != null && msInstance.mShowingAd; } }

	public void CacheInterstitial(string location)
	{
		if (!mProvider.IsAdAvailable(location))
			mProvider.CacheInterstitial(location);
	}

	/// <summary>
	/// Shows a loaded interstitial unless the next ad was denied; the denial is used up either way.
	/// </summary>
	public bool ShowInterstitial(string location)
	{
		if (mDenyNextAd)
		{
			mDenyNextAd = false;
			Debug.Log("[AdsManager] interstitial for " + location + " denied");
			return false;
		}
		if (!mProvider.IsAdAvailable(location))
			return false;

		mShowingAd = true;
		bool shown = mProvider.ShowInterstitial(location);
		if (!shown)
			mShowingAd = false;
		return shown;
	}

	/// <summary>
	/// Called by the provider when its ad has closed.
	/// </summary>
	public void OnAdClosed(IAdProvider provider, string location)
	{
		mShowingAd = false;
	}

	public void CacheRewardedVideo()
	{
		AdNetwork.Request(AdFormat.RewardedVideo, ksRewardedVideoPlacement);
	}

	/// <summary>
	/// The location is the offer the video would pay for; the one loaded video serves every offer.
	/// </summary>
	public bool IsRewardedVideoAvailable(string location)
	{
		return AdNetwork.IsReady(AdFormat.RewardedVideo);
	}

	/// <summary>
	/// Plays the loaded video; finished gets true only when it was watched to its end. The next video
	/// is requested straight after.
	/// </summary>
	public void ShowRewardedVideo(Action<bool> finished)
	{
		mShowingAd = true;
		bool shown = AdNetwork.Show(AdFormat.RewardedVideo, ksRewardedVideoPlacement, completed =>
		{
			mShowingAd = false;
			finished(completed);
		});
		if (!shown)
		{
			mShowingAd = false;
			finished(false);
		}
		CacheRewardedVideo();
	}
}
