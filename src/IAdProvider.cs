/*
 * Contract for an ad provider that takes a manager and an option map, and caches, checks and shows
 * interstitials by location name.
 */
using System.Collections.Generic;

public interface IAdProvider
{
	string ProviderId { get; }

	void Init(AdsManager adManager, Dictionary<string, object> options);

	void CacheInterstitial(string locationName);

	bool ShowInterstitial(string locationName);

	bool IsAdAvailable(string locationName);
}
