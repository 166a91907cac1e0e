using System;
using UnityEngine;
using UniRx;

/// <summary>
/// Rules for the rewarded-video offers. Offers are spaced by games played: each kind waits some
/// games after it was last shown, at most one offer is shown per game, and a turned-down video
/// holds every offer back for a few games. The records are kept in PlayerData (its vault).
/// </summary>
public static class RewardConstants
{
	public enum RewardType
	{
		Coins,
		Dynamite
	}

	// Games an offer kind waits after it was shown. As the records start at game 0, they also
	// delay the first offers.
	static readonly int kPostGameInterval = 2;
	static readonly int kPreGameInterval = 3;
	static readonly int kMenuInterval = 3;
	// Games without any offer after the player turned a video down.
	static readonly int kDeniedPause = 3;

	static readonly int kMinCoinReward = 50;
	static readonly int kDynamiteReward = 3;

	static readonly string ksPostGameShown = "Reward.PostGameShown";
	static readonly string ksPreGameShown = "Reward.PreGameShown";
	static readonly string ksMenuShown = "Reward.MenuShown";
	static readonly string ksDeniedUntil = "Reward.DeniedUntil";
	static readonly string ksTvFirstKey = "Reward.tvFirst";

	/// <summary>
	/// Players who bought from the store see no interstitial ads; the menu then offers a rewarded
	/// video in their place.
	/// </summary>
	public static bool InterstitialsDisabled
	{
		get { return PlayerData.Instance.PayingUser; }
	}

	/// <summary>
	/// Whether the offer panels put the TV before the promo text. Drawn once per installation and
	/// kept in PlayerPrefs, so a player always sees the same layout.
	/// </summary>
	public static bool tvFirst
	{
		get
		{
			if (!PlayerPrefs.HasKey(ksTvFirstKey))
			{
				PlayerPrefs.SetInt(ksTvFirstKey, UnityEngine.Random.value < 0.5f ? 1 : 0);
			}
			return PlayerPrefs.GetInt(ksTvFirstKey, 0) != 0;
		}
	}

	/// <summary>
	/// Fills the reward even when no offer is due: dynamite when the player has none left,
	/// otherwise coins matching the game's collected coins (at least kMinCoinReward).
	/// </summary>
	public static bool CheckForPostGameRewardOffer(int coinsCollected, out RewardType type, out int amount)
	{
		if (PlayerData.Instance.Dynamite.Count == 0)
		{
			type = RewardType.Dynamite;
			amount = kDynamiteReward;
		}
		else
		{
			type = RewardType.Coins;
			amount = Math.Max(kMinCoinReward, coinsCollected);
		}
		return MayOffer(ksPostGameShown, kPostGameInterval);
	}

	/// <summary>
	/// A test drive is offered only while a testable car is locked and no test drive is pending.
	/// </summary>
	public static bool CheckForPreGameRewardOffer()
	{
		return CanOfferTestDrive() && MayOffer(ksPreGameShown, kPreGameInterval);
	}

	public static bool CheckForMenuRewardOffer()
	{
		return CanOfferTestDrive() && MayOffer(ksMenuShown, kMenuInterval);
	}

	public static void PostGameRewardOfferShown()
	{
		Record(ksPostGameShown).Value = GamesPlayed;
	}

	public static void PreGameRewardOfferShown()
	{
		Record(ksPreGameShown).Value = GamesPlayed;
	}

	public static void MenuRewardOfferShown()
	{
		Record(ksMenuShown).Value = GamesPlayed;
	}

	public static void RewardVideoDenied()
	{
		Record(ksDeniedUntil).Value = GamesPlayed + kDeniedPause;
	}

	static long GamesPlayed
	{
		get { return PlayerData.Instance.GamesPlayed.TotalValue; }
	}

	static ReactiveProperty<long> Record(string name)
	{
		return PlayerData.Instance.GetLongProperty(name);
	}

	static bool CanOfferTestDrive()
	{
		return PlayerCar.CanTestDriveCar() && string.IsNullOrEmpty(PlayerData.Instance.TestDrive.Value);
	}

	static bool MayOffer(string shownRecord, int interval)
	{
		long games = GamesPlayed;
		if (games < Record(ksDeniedUntil).Value || games - Record(shownRecord).Value < interval)
		{
			return false;
		}
		// One offer per game.
		return Record(ksPostGameShown).Value != games
			&& Record(ksPreGameShown).Value != games
			&& Record(ksMenuShown).Value != games;
	}
}
