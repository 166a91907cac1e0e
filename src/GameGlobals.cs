/*
 * Central store of fixed string identifiers for the game: local and cloud save keys, the currency
 * key, and app ids, keys and tokens for advertising, analytics, push, store and backend services.
 * Every member is a public static readonly string. Other code reads them by class name, so there
 * is no instance state.
 */
using UnityEngine;

public class GameGlobals {	//This class should never be instantiated.

    /// <summary>
    /// The iCloud key and the cloud save file name hold the same value, so both cloud paths name
    /// the save the same way.
    /// </summary>
    public static readonly string iCloudSaveKey = "CloudSave0";
	public static readonly string gpgCloudSaveFileName = "CloudSave0";
    /// <summary>
    /// The key for player data kept in local preferences, separate from the two cloud save names
    /// above.
    /// </summary>
    public static readonly string playerDataPrefsKey = "PlayerData0";

    public static readonly string currencyKey = "coins";

    // services ids
    public static readonly string unityProjectId = "YOUR_UNITY_PROJECT_ID";
    public static readonly string reportingAppId = "YOUR_REPORTING_APP_ID";
    public static readonly string itunesAppId = "YOUR_ITUNES_APP_ID";

	public static readonly string unityAdsRewardedVideoPlacementId = "rewardedVideo";

	public static readonly string appLovinSdkKey = "YOUR_APPLOVIN_SDK_KEY";
    public static readonly string gaDevGameKey = "YOUR_GA_DEV_GAME_KEY";
    public static readonly string gaDevSecretKey = "YOUR_GA_DEV_SECRET_KEY";
    public static readonly string oneAudienceAppKey = "YOUR_ONEAUDIENCE_APP_KEY";
    public static readonly string playFabTitleId = "YOUR_PLAYFAB_TITLE_ID";
    /// <summary>
    /// The backend's code for the coin currency, which is separate from the local currency key.
    /// </summary>
    public static readonly string playFabCoinsCurrencyId = "CO";
    public static readonly string oneSignalReleaseAppId = "YOUR_ONESIGNAL_RELEASE_APP_ID";
    public static readonly string oneSignalTestingAppId = "YOUR_ONESIGNAL_TESTING_APP_ID";
    
    public static readonly string gcmSenderId = "YOUR_GCM_SENDER_ID";

    public static readonly string coinDoublerItemId = "coindoubler";
    /// <summary>
    /// The store id and the backend catalog version further down share the same value.
    /// </summary>
    public static readonly string storeId = "play";

    public static readonly string fyberAppId = "YOUR_FYBER_APP_ID";
    public static readonly string fyberSecurityToken = "YOUR_FYBER_SECURITY_TOKEN";

    public static readonly string unityAdsGameId = "YOUR_UNITY_ADS_GAME_ID";

	public static readonly string gaGameKey = "YOUR_GA_GAME_KEY";
	public static readonly string gaSecretKey = "YOUR_GA_SECRET_KEY";

	public static readonly string woobiAppId = "YOUR_WOOBI_APP_ID";
	public static readonly string woobiSecretKey = "YOUR_WOOBI_SECRET_KEY";

	public static readonly string admobInterstitialAdUnitId = "YOUR_ADMOB_INTERSTITIAL_AD_UNIT_ID";

	public static readonly string flurryAppKey = "YOUR_FLURRY_APP_KEY";

	public static readonly string playFabCatalogVersion = "play";

	public static readonly string woobiVidgetAppId = "YOUR_WOOBI_VIDGET_APP_ID";
	public static readonly string woobiVidgetKey = "YOUR_WOOBI_VIDGET_KEY";

}
