using System.Collections.Generic;
using StandIn.Ads;

/// <summary>
/// Interstitials from the ad network. A shown ad reports its closing back to the owning AdsManager.
/// </summary>
public class AdNetworkProvider : IAdProvider
{
	AdsManager mAdsManager;

	public string ProviderId { get { return "adnetwork"; } }

	/// <summary>
	/// The network needs no options.
	/// </summary>
	public void Init(AdsManager adManager, Dictionary<string, object> options)
	{
		mAdsManager = adManager;
	}

	public void CacheInterstitial(string locationName)
	{
		AdNetwork.Request(AdFormat.Interstitial, locationName);
	}

	public bool ShowInterstitial(string locationName)
	{
		return AdNetwork.Show(AdFormat.Interstitial, locationName, closed => mAdsManager.OnAdClosed(this, locationName));
	}

	public bool IsAdAvailable(string locationName)
	{
		return AdNetwork.IsReady(AdFormat.Interstitial);
	}
}
