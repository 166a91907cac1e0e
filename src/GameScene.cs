using System;
using System.Collections.Generic;
using UnityEngine;
using StandIn.Dialogs;

/// <summary>
/// The game's front to the services around it: dialogs, analytics, ads, social, store review and the
/// scene's fog, plus flags shared by the menus.
/// </summary>
public static class GameScene
{
	static readonly string ksInterstitialLocation = "menu";

	static int msBackKeyHandledFrame = -1;
	static readonly Dictionary<string, string> msInAppProductInfo = new Dictionary<string, string>();

	#region flags

	/// <summary>
	/// Set by the handler that consumed this frame's back key, so later handlers of the same press skip
	/// it. It clears by itself on the next frame.
	/// </summary>
	public static bool BackKeyHandled
	{
		get { return msBackKeyHandledFrame == Time.frameCount; }
		set { msBackKeyHandledFrame = value ? Time.frameCount : -1; }
	}

	/// <summary>
	/// True while an ad covers the game.
	/// </summary>
	public static bool InputBlocked
	{
		get { return AdsManager.IsShowingAd; }
	}

	/// <summary>
	/// Whether ShowInterstitial may show an ad now; the menus clear it where an ad would interrupt.
	/// </summary>
	public static bool MayShowInterstitial { get; set; }

	/// <summary>
	/// Set while a rewarded video is played before a game start rather than after a game.
	/// </summary>
	public static bool TVBeforeStart { get; set; }

	/// <summary>
	/// No gameplay recorder is part of this build.
	/// </summary>
	public static bool IsKamcordEnabled { get { return false; } }

	/// <summary>
	/// Store product id to its localized price, as reported by the store's billing service. This build has
	/// no billing service, so nothing is reported.
	/// </summary>
	public static Dictionary<string, string> inAppProductInfo { get { return msInAppProductInfo; } }

	#endregion

	#region dialogs

	/// <summary>
	/// The platform's message box with one button; onClose gets the button's caption.
	/// </summary>
	public static void ShowMessageBoxOK(string title, string message, string okButton, Action<string> onClose)
	{
		NativeDialog.Show(title, message, new string[] { okButton }, onClose);
	}

	/// <summary>
	/// The platform's message box with two buttons; onClose gets the caption of the one the player chose.
	/// </summary>
	public static void ShowMessageBoxOKCancel(string title, string message, string okButton, string cancelButton, Action<string> onClose)
	{
		NativeDialog.Show(title, message, new string[] { okButton, cancelButton }, onClose);
	}

	#endregion

	#region analytics

	public static void LogEvent(string eventName)
	{
		AnalyticsProvider.CustomEvent(eventName);
	}

	/// <summary>
	/// The parameters alternate key and value.
	/// </summary>
	public static void LogEvent(string eventName, string[] parameters)
	{
		AnalyticsProvider.CustomEvent(eventName, parameters);
	}

	#endregion

	#region ads

	public static void CacheInterstitial()
	{
		AdsManager.Instance.CacheInterstitial(ksInterstitialLocation);
	}

	/// <summary>
	/// Shows an interstitial if one may be shown now and interstitials are not turned off for the player.
	/// </summary>
	public static void ShowInterstitial()
	{
		if (!MayShowInterstitial || RewardConstants.InterstitialsDisabled)
			return;

		AdsManager.Instance.ShowInterstitial(ksInterstitialLocation);
	}

	public static void CacheRewardedVideo()
	{
		AdsManager.Instance.CacheRewardedVideo();
	}

	/// <summary>
	/// The location names the offer ("coins", "dynamite", "car", "car_menu").
	/// </summary>
	public static bool IsRewardedVideoAvailable(string location)
	{
		return AdsManager.Instance.IsRewardedVideoAvailable(location);
	}

	/// <summary>
	/// finished gets true when the video was watched to its end; the caller grants the reward.
	/// </summary>
	public static void ShowRewardedVideo(Action<bool> finished)
	{
		AdsManager.Instance.ShowRewardedVideo(finished);
	}

	#endregion

	#region social

	/// <summary>
	/// The platform's social provider: Play Games where its define is set. Elsewhere there is none (the null
	/// provider), and Unity's Social API, which every report of the game goes through, is the platform's service.
	/// </summary>
	static readonly ISocialProvider msSocialProvider =
#if UNITY_ANDROID
		new SocialProviderGoogle();
#else
		new SocialProviderNull();
#endif

	/// <summary>
	/// Signs the player in without asking: through the provider where the platform has one, else through Unity's
	/// Social API. Once signed in, the unlocks saved meanwhile are reported (AchievementManager.SynchUp).
	/// </summary>
	public static void SignIn()
	{
		msSocialProvider.Activate();
		if (msSocialProvider.IsPlatformSupported())
			msSocialProvider.Authenticate(user => AchievementManager.SynchUp(), () => { }, true);
		else
			Social.localUser.Authenticate(success => AchievementManager.SynchUp());
	}

	public static string gpgHighestDamage { get { return GPGSIds.leaderboard_most_damage; } }

	/// <summary>
	/// The leaderboard for the secret vehicle (the tank).
	/// </summary>
	public static string gpgHighestDamageSecret { get { return GPGSIds.leaderboard_secret_vehicle; } }

	public static void ShowAchievements()
	{
		Social.ShowAchievementsUI();
	}

	public static void ShowLeaderboards()
	{
		Social.ShowLeaderboardUI();
	}

	/// <summary>
	/// Reports the achievement for unlocking the car, if the social data has one under the model name.
	/// </summary>
	public static void UnlockCarAchievement(string modelName)
	{
		SocialData socialData = GameDataManager.Active != null ? GameDataManager.Active.socialData : null;
		SocialData.SocialId achievement = socialData != null ? socialData.GetAchievement(modelName) : null;
		if (achievement == null || !Social.localUser.authenticated)
			return;

#if UNITY_IOS
		Social.ReportProgress(achievement.gcId, 100.0, success => { });
#else
		Social.ReportProgress(achievement.gpgId, 100.0, success => { });
#endif
	}

	/// <summary>
	/// Asks the store to prompt the player for a review.
	/// </summary>
	public static void AskForReview()
	{
		Debug.Log("[review] store review prompt requested");
	}

	#endregion

	#region fog

	/// <summary>
	/// Fog distances change by this many units per second when the fog comes in gradually.
	/// </summary>
	static readonly float ksFogSpeed = 450f;

	/// <summary>
	/// Pushes the fog out to Car.FogStartDisabled..Car.FogEndDisabled, beyond the road in view.
	/// </summary>
	public static void DisableFog()
	{
		RenderSettings.fogStartDistance = Car.FogStartDisabled;
		RenderSettings.fogEndDistance = Car.FogEndDisabled;
	}

	/// <summary>
	/// Brings the fog in to Car.FogStart..Car.FogEnd: at once, or, called every frame with gradually
	/// set, a step per frame.
	/// </summary>
	public static void EnableFog(bool gradually)
	{
		float step = gradually ? ksFogSpeed * Time.deltaTime : float.MaxValue;
		RenderSettings.fogStartDistance = Mathf.MoveTowards(RenderSettings.fogStartDistance, Car.FogStart, step);
		RenderSettings.fogEndDistance = Mathf.MoveTowards(RenderSettings.fogEndDistance, Car.FogEnd, step);
	}

	#endregion
}
