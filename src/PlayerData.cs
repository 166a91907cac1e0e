using System;
using System.Linq;
using UnityEngine;
using UniRx;

/// <summary>
/// The player's saved data. Balances, statistics, values, unions, stackable items and unlocks live
/// in a PlayerDataContainer stored in PlayerPrefs under GameGlobals.playerDataPrefsKey; the plain
/// ReactiveProperty fields live in the PlayerVault. ReactivePropertyContainer fills the public
/// fields when the asset is enabled and then loads the save (with no save, the defaults stay); a
/// private m_X gives the default of the field X.
/// </summary>
[CreateAssetMenu]
public class PlayerData : ReactivePropertyContainer<PlayerData>
{
	/// <summary>
	/// A statistic that counts single events.
	/// </summary>
	public class Counter : PlayerStatistic
	{
		public Counter(PlayerDataContainer container, string key) : base(container, key, 0)
		{
		}

		public void AddAmount()
		{
			AddAmount(1);
		}
	}

	static PlayerData msInstance;

	/// <summary>
	/// The PlayerData enabled last (the asset GameDataManager holds). If none was enabled yet, one
	/// is made with the default values.
	/// </summary>
	public static PlayerData Instance
	{
		get
		{
			if (msInstance == null)
			{
				CreateInstance<PlayerData>();
			}
			return msInstance;
		}
	}

	#region Balances and stackable items

	[SerializeField] long m_Coins;
	public PlayerBalance Coins;

	public PlayerStackableItem Dynamite;

	#endregion

	#region Statistics

	public PlayerStatistic CoinsEarned;
	public PlayerStatistic CoinsCollected;
	public PlayerStatistic GamesPlayed;
	/// <summary>
	/// Seconds played outside the tutorial; 0 means the next game starts with the tutorial.
	/// </summary>
	public PlayerStatistic GameTime;
	public PlayerStatistic TotalCrashValue;
	public PlayerStatistic EXPEarned;
	/// <summary>
	/// Dynamite sticks bought with coins.
	/// </summary>
	public PlayerStatistic DynamiteTotal;
	public PlayerStatistic ConesCollected;
	/// <summary>
	/// Road distance of all games.
	/// </summary>
	public PlayerStatistic Total;

	// Counters are not filled by ReactivePropertyContainer (it matches exact field types), so
	// CreateDataContainer makes them.
	public Counter numWoodTrucks;
	public Counter numCarsUnderwater;

	#endregion

	#region Values and unions

	public PlayerValue BestCrash;
	/// <summary>
	/// Best crash with the Tank; -1 until MainMenu has set it up.
	/// </summary>
	[SerializeField] double m_BestCrashSecret = -1;
	public PlayerValue BestCrashSecret;
	/// <summary>
	/// Longest road distance of one game.
	/// </summary>
	public PlayerValue Best;

	public PlayerUnion AchUnlocks;

	#endregion

	#region Plain properties (PlayerVault)

	public ReactiveProperty<string> CarModel;
	/// <summary>
	/// Model of a locked car won for one game with a rewarded video; empty when there is none.
	/// </summary>
	public ReactiveProperty<string> TestDrive;
	public ReactiveProperty<bool> TestDriveAlert;
	public ReactiveProperty<string> Promote;
	public ReactiveProperty<string[]> Promoted;

	#endregion

	public bool CoinDoubler
	{
		get { return IsItemUnlocked(GameGlobals.coinDoublerItemId); }
	}

	/// <summary>
	/// True once the player owns something from the store. Store purchases are unlocked at no coin
	/// price (Entitlement), so their transaction names no balance; coin unlocks name the coin
	/// balance, and stackable items ("$...") do not count.
	/// </summary>
	public bool PayingUser
	{
		get
		{
			return mDataContainer.allTransactions.Any(tx => string.IsNullOrEmpty(tx.balanceId) && !tx.itemId.StartsWith("$"));
		}
	}

	protected override void CreateDataContainer()
	{
		msInstance = this;
		mDataContainer = new PlayerDataContainer(
			new PlayerPrefsDeviceManager(),
			new PlayerPrefsSaveProvider(GameGlobals.playerDataPrefsKey)
		);
		numWoodTrucks = new Counter(mDataContainer, "numWoodTrucks");
		numCarsUnderwater = new Counter(mDataContainer, "numCarsUnderwater");
		// The remote values saved for this player (GameVars) are read once, for the first player data of the run.
		GameVars.Init(mDataContainer.dataId);
	}

	public bool IsItemUnlocked(string itemId)
	{
		return mDataContainer.IsItemUnlocked(itemId);
	}

	public IObservable<bool> GetItemUnlocked(string itemId)
	{
		return mDataContainer.GetItemUnlocked(itemId);
	}

	/// <summary>
	/// Unlocks the item and debits price coins. False when the coins do not suffice or the id holds
	/// ',', ';' or '$'; true without charging when the item is already unlocked.
	/// </summary>
	public bool UnlockItemWithCoins(string itemId, int price)
	{
		return mDataContainer.UnlockItem(itemId, Coins, price);
	}

	/// <summary>
	/// Merges the save in PlayerPrefs into the current data (newer entries win), stores the result
	/// and writes PlayerPrefs to disk.
	/// </summary>
	public void Synchronize()
	{
		mDataContainer.SyncWithLocalStorage();
		PlayerPrefs.Save();
	}

	/// <summary>
	/// Resets every value and stores the cleared data at once, so a reload reads it.
	/// </summary>
	public new void ResetAllValues()
	{
		base.ResetAllValues();
		Synchronize();
	}
}
