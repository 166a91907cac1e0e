/*
 * Decides whether a post-game, pre-game or menu rewarded video offer may be shown, and reports
 * offer, start and completion events to analytics. Each check asks RewardConstants whether an
 * offer is due, then asks GameScene whether a video is ready for a placement key. The post-game
 * check stores RewardType and RewardAmount, which the later event methods read to label the offer;
 * the pre-game and menu checks store TestCar instead.
 */
using UnityEngine;
using System.Runtime.CompilerServices;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class RewardedVideoController : MonoBehaviour
{
	static RewardedVideoController msInstance;
	public RewardConstants.RewardType RewardType;
	public int RewardAmount;
	public string TestCar = string.Empty;

	public static RewardedVideoController Instance
	{
		get
		{
			// When no instance exists yet, one is created on first access and kept across scene
			// loads.
			if (msInstance == null)
			{
				var host = new GameObject("RewardedVideoController");
				msInstance = host.AddComponent<RewardedVideoController>();
				DontDestroyOnLoad(host);
			}
			return msInstance;
		}
	}

	void Awake()
	{
		// A second copy destroys itself, so the first registered instance stays the singleton.
		if (msInstance != null)
		{
			Debug.LogError("WARNING: RewardedVideoController object recreated");
			Destroy(gameObject);
		}
		else
		{
			msInstance = this;
			DontDestroyOnLoad(this);
		}
	}

	public void Start ()
	{
		msInstance = this;
	}

	public bool CheckPostGameRewardedVideoAvailability()
	{
		// RewardType and RewardAmount are overwritten through the out parameters even when no
		// offer is due.
		bool show = RewardConstants.CheckForPostGameRewardOffer((int)PlayerCar.active.coinsCollected, out RewardType, out RewardAmount);
		if (show)
			show = GameScene.IsRewardedVideoAvailable(RewardType == RewardConstants.RewardType.Dynamite ? "dynamite" : "coins");
		return show;
	}

	public bool CheckPreGameRewardedVideoAvailability()
	{
		bool show = RewardConstants.CheckForPreGameRewardOffer();
		if (show)
		{
			var car = PlayerCar.PickRandomTestDriveCar();
			// If no car is picked, TestCar keeps its previous value and availability is still
			// checked.
			if (car != null)
				TestCar = car.modelName;
			show = GameScene.IsRewardedVideoAvailable("car");
		}
		return show;
	}

	public bool CheckMenuRewardedVideoAvailability()
	{
		bool show = RewardConstants.CheckForMenuRewardOffer();
		// The menu offer is only considered while interstitials are disabled.
		if (show && RewardConstants.InterstitialsDisabled)
		{
			var car = PlayerCar.PickRandomTestDriveCar();
			if (car != null)
				TestCar = car.modelName;
			return GameScene.IsRewardedVideoAvailable("car_menu");
		}
		return false;
	}

	public void PostGameOfferShown()
	{
		GameScene.TVBeforeStart = false;
		RewardConstants.PostGameRewardOfferShown();
		string offerType = RewardType == RewardConstants.RewardType.Coins ? "coins" : "dynamite";
		AnalyticsProvider.CustomEvent("reward.offered",
			"location", "postgame",
			"type", offerType);
	}

	public void PreGameOfferShown()
	{
		RewardConstants.PreGameRewardOfferShown();
		AnalyticsProvider.CustomEvent("reward.offered",
			"location", "pregame",
			"type", "car");
	}

	public void MenuOfferShown()
	{
		RewardConstants.MenuRewardOfferShown();
		AnalyticsProvider.CustomEvent("reward.offered",
			"location", "menu",
			"type", "car");
	}

	public void StartPlaying(string location = "postgame")
	{
		string offerType = RewardType == RewardConstants.RewardType.Coins ? "coins" : "dynamite";
		// The pre-game and menu offers are cars.
		if(location == "pregame" || location == "menu")
			offerType = "car";
		AnalyticsProvider.CustomEvent("reward.shown",
			"location", location,
			"type", offerType);
	}

	public void RewardAccepted(string location = "postgame")
	{
		string offerType = RewardType == RewardConstants.RewardType.Coins ? "coins" : "dynamite";
		if(location == "pregame" || location == "menu")
			offerType = "car";
		AnalyticsProvider.CustomEvent("reward.completed",
			"location", location,
			"type", offerType);
	}
}
