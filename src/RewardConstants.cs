using UniRx;

/// <summary>
/// Rules for the rewarded-video offers. Each offer kind is made at most once per game played, and a
/// video the player turned down holds every offer back for the rest of that game. The records
/// (PlayerData's vault) hold the number of games played from which an offer may come again.
/// </summary>
public static class RewardConstants
{
	public enum RewardType
	{
		Coins,
		Dynamite
	}

	/// <summary>
	/// Dynamite sticks a video pays. No caller names a number: one, as the menu sells them.
	/// </summary>
	static readonly int kDynamiteReward = 1;

	static readonly string ksPostGameRecord = "Reward.PostGame";
	static readonly string ksPreGameRecord = "Reward.PreGame";
	static readonly string ksMenuRecord = "Reward.Menu";
	static readonly string ksDeniedRecord = "Reward.Denied";

	/// <summary>
	/// No caller says for whom; the one player status a purchase gives is PayingUser, so paying
	/// players see no interstitials and the menu offers them a video instead
	/// (RewardedVideoController.CheckMenuRewardedVideoAvailability).
	/// </summary>
	public static bool InterstitialsDisabled
	{
		get { return PlayerData.Instance.PayingUser; }
	}

	/// <summary>
	/// The offer panels put the TV before the promo text when set; nothing sets it, so the promo
	/// text comes first.
	/// </summary>
	public static bool tvFirst;

	/// <summary>
	/// After a game: dynamite when the player has none left, otherwise the game's collected coins
	/// once more, which needs a game that collected some.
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
			amount = coinsCollected;
		}
		return amount > 0 && MayOffer(ksPostGameRecord);
	}

	/// <summary>
	/// A test drive is offered while a testable car is still locked.
	/// </summary>
	public static bool CheckForPreGameRewardOffer()
	{
		return PlayerCar.CanTestDriveCar() && MayOffer(ksPreGameRecord);
	}

	public static bool CheckForMenuRewardOffer()
	{
		return PlayerCar.CanTestDriveCar() && MayOffer(ksMenuRecord);
	}

	public static void PostGameRewardOfferShown()
	{
		HoldBack(ksPostGameRecord);
	}

	public static void PreGameRewardOfferShown()
	{
		HoldBack(ksPreGameRecord);
	}

	public static void MenuRewardOfferShown()
	{
		HoldBack(ksMenuRecord);
	}

	public static void RewardVideoDenied()
	{
		HoldBack(ksDeniedRecord);
	}

	static long GamesPlayed
	{
		get { return PlayerData.Instance.GamesPlayed.TotalValue; }
	}

	static ReactiveProperty<long> Record(string name)
	{
		return PlayerData.Instance.GetLongProperty(name);
	}

	/// <summary>
	/// No more offers of the record's kind until another game has been played.
	/// </summary>
	static void HoldBack(string record)
	{
		Record(record).Value = GamesPlayed + 1;
	}

	static bool MayOffer(string record)
	{
		long games = GamesPlayed;
		return games >= Record(record).Value && games >= Record(ksDeniedRecord).Value;
	}
}
