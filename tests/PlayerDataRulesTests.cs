/*
 * Checks how player data merges across devices that share one save, and how PlayerData's item,
 * stack and reset rules behave. Each cross-device test makes a save provider under a fresh key and
 * two containers, each built after ForceDeviceChange has issued a new device id. Entries are
 * registered by name on each container and changed. Then one container saves, the other syncs or
 * loads, and their totals are compared. The PlayerData tests start from Boot and compare Snapshot
 * strings.
 */
using System;
using System.Linq;
using UniRx;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// The rules the player data rests on, in-process: PlayerDataContainer and its entries with the program's
    /// PlayerPrefsDeviceManager and PlayerPrefsSaveProvider, and PlayerData where the program goes through it.
    /// PlayerPrefs is shared by every test here, so each test reads its starting values instead of assuming them.
    /// </summary>
    [Collection("Engine")]
    public class PlayerDataRulesTests
    {
        static string NewId()
        {
            // Gives 32 hex digits with no hyphens. These keep save keys and item names apart
            // between tests that share PlayerPrefs.
            return Guid.NewGuid().ToString("N");
        }

        /// <summary>A container on a device of its own (a new id from the device manager), storing in save.</summary>
        static PlayerDataContainer Device(ILocalSaveProvider save)
        {
            // The device id is changed before the container is built, so the manager created next
            // works with the new id.
            new PlayerPrefsDeviceManager().ForceDeviceChange();
            return new PlayerDataContainer(new PlayerPrefsDeviceManager(), save);
        }

        static string Snapshot(PlayerData data, string item)
        {
            // Joins coins, games played, best crash, dynamite count, one item's lock state and the
            // sorted achievement entries. A cleared player gives "0 | 0 | 0 | 0 | False | ".
            return string.Join(" | ", data.Coins.TotalValue, data.GamesPlayed.TotalValue, data.BestCrash.Value,
                data.Dynamite.Count, data.IsItemUnlocked(item), string.Join(",", data.AchUnlocks.Entries.OrderBy(e => e)));
        }

        [Fact]
        public void BalanceKeepsEachDevicesCreditsAndDebitsAndALaterDebitOutlivesAnOlderCopy()
        {
            var save = new PlayerPrefsSaveProvider(NewId());
            var a = Device(save);
            var coinsA = new PlayerBalance(a, "Coins", 10);
            coinsA.CreditAmount(100);
            coinsA.DebitAmount(30);
            a.SaveToLocalStorage();
            var b = Device(save);
            var coinsB = new PlayerBalance(b, "Coins", 10);
            coinsB.DebitAmount(5);
            b.SyncWithLocalStorage();
            // Device a saved a net of +70, and device b adds its -5 on sync: 10 + 70 - 5 = 85.
            Assert.Equal(10 + 70 - 5, coinsB.TotalValue);   // the start balance once, then each device's net

            coinsA.DebitAmount(20);                          // spent after the stored copy of a was made
            // Loading the older copy keeps a's later -20, giving 10 + 50 - 5 = 55. It also brings
            // in b's -5, which b's sync put into the save.
            a.LoadFromLocalStorage();
            Assert.Equal(10 + 50 - 5, coinsA.TotalValue);
        }

        [Fact]
        public void StatisticAddsUpTheDevicesAndCountsARepeatedCopyOnce()
        {
            var save = new PlayerPrefsSaveProvider(NewId());
            var a = Device(save);
            var playedA = new PlayerStatistic(a, "GamesPlayed", 1);
            playedA.AddAmount(3);
            a.SaveToLocalStorage();
            var b = Device(save);
            var playedB = new PlayerStatistic(b, "GamesPlayed", 1);
            playedB.AddAmount(4);
            b.SyncWithLocalStorage();
            // Syncing twice does not count b's copy twice.
            b.SyncWithLocalStorage();
            a.LoadFromLocalStorage();
            Assert.Equal(1 + 3 + 4, playedB.TotalValue);
            Assert.Equal(1 + 3 + 4, playedA.TotalValue);
        }

        [Fact]
        public void UnionHoldsEachEntryOnceAcrossDevicesAndRefusesSeparators()
        {
            var save = new PlayerPrefsSaveProvider(NewId());
            var a = Device(save);
            var unlocksA = new PlayerUnion(a, "AchUnlocks");
            Assert.True(unlocksA.AddEntry("first"));
            Assert.False(unlocksA.AddEntry("first"));
            // An entry with a ';' is refused, just as a repeated entry is.
            Assert.False(unlocksA.AddEntry("bad;entry"));
            a.SaveToLocalStorage();
            var b = Device(save);
            var unlocksB = new PlayerUnion(b, "AchUnlocks");
            unlocksB.AddEntry("first");
            unlocksB.AddEntry("second");
            b.SyncWithLocalStorage();
            a.LoadFromLocalStorage();
            Assert.Equal(new[] { "first", "second" }, unlocksA.Entries.OrderBy(e => e));
            Assert.False(unlocksA.AddEntry("second"));
        }

        [Fact]
        public void AValueObservedBeforeTheSaveIsLoadedTakesTheSavedValue()
        {
            var save = new PlayerPrefsSaveProvider(NewId());
            var a = Device(save);
            new PlayerValue(a, "BestCrash").Value = 42;
            a.SaveToLocalStorage();
            var b = Device(save);
            var bestB = new PlayerValue(b, "BestCrash");
            double shown = -1;
            // The observer subscribes while b still holds its default value. After the sync, it
            // receives the saved 42.
            bestB.AsObservable.Subscribe(v => shown = v);
            b.SyncWithLocalStorage();
            Assert.Equal(42, shown);
        }

        [Fact]
        public void UnlockingWithCoinsChargesThePriceOnceAndOnlyWhenTheCoinsSuffice()
        {
            PlayerData data = Boot();
            string car = "car" + NewId();
            bool shown = false;
            data.GetItemUnlocked(car).Subscribe(unlocked => shown = unlocked);
            data.Coins.CreditAmount(100);
            long coins = data.Coins.TotalValue;

            Assert.False(data.UnlockItemWithCoins(car, (int)coins + 1));
            // An item name with a ';' is refused, even for a price of 1.
            Assert.False(data.UnlockItemWithCoins(car + ";x", 1));
            Assert.False(Container().UnlockItem(car, null, 0, "extra,data"));   // the save splits transactions at commas
            Assert.False(data.IsItemUnlocked(car) || data.IsItemUnlocked(car + ";x"));
            Assert.Equal(coins, data.Coins.TotalValue);

            Assert.True(data.UnlockItemWithCoins(car, (int)coins));
            Assert.True(data.UnlockItemWithCoins(car, (int)coins));   // owned already: not charged again
            Assert.True(data.IsItemUnlocked(car) && shown);
            Assert.Equal(0, data.Coins.TotalValue);
        }

        [Fact]
        public void StackableItemCostsPriceTimesQuantityAndIsUsedOnlyFromStock()
        {
            PlayerData data = Boot();
            int sticks = data.Dynamite.Count;
            data.Coins.CreditAmount(10);
            // The balance is the price of one stick, so a request for two (2 × price) buys none
            // and keeps the coins.
            long price = data.Coins.TotalValue;                 // coins for one stick, not two
            Assert.Equal(0, data.Dynamite.PurchaseItem(2, data.Coins, price));
            data.Coins.CreditAmount(price);
            // Crediting the price again gives 2 × price, which buys both sticks and leaves 0.
            Assert.Equal(2, data.Dynamite.PurchaseItem(2, data.Coins, price));
            Assert.Equal(0, data.Coins.TotalValue);
            Assert.Equal(3, data.Dynamite.PurchaseItem(3, null, 0));   // a reward costs nothing
            Assert.Equal(sticks + 5, data.Dynamite.Count);

            // A request for more sticks than the stack holds uses none and returns 0.
            Assert.Equal(0, data.Dynamite.UseItem(sticks + 6));
            Assert.Equal(1, data.Dynamite.UseItem(1));
            Assert.Equal(sticks + 4, data.Dynamite.Count);
        }

        [Fact]
        public void SynchronizedDataIsReadBackUnchangedAtTheNextStart()
        {
            PlayerData data = Boot();
            string item = "car" + NewId();
            data.Coins.CreditAmount(25);
            data.GamesPlayed.AddAmount(2);
            data.BestCrash.Value = 1234;
            data.AchUnlocks.AddEntry(item);
            data.UnlockItemWithCoins(item, 5);
            data.Dynamite.PurchaseItem(2, null, 0);
            data.Synchronize();
            data.Dynamite.UseItem(1);                         // the stack changes after its stored copy
            // Snapshot taken after the stack changed since the last sync.
            string expected = Snapshot(data, item);

            data.Synchronize();                               // merging the older stored copy changes nothing
            Assert.Equal(expected, Snapshot(data, item));
            // Boot reads the same values back from the save.
            Assert.Equal(expected, Snapshot(Boot(), item));
        }

        [Fact]
        public void DeviceResetClearsTheDataAndTheOldSaveCannotBringItBack()
        {
            var devices = new PlayerPrefsDeviceManager();
            PlayerData data = Boot();
            string item = "car" + NewId();
            data.Coins.CreditAmount(50);
            data.GamesPlayed.AddAmount(2);
            data.BestCrash.Value = 99;
            data.AchUnlocks.AddEntry(item);
            data.UnlockItemWithCoins(item, 0);
            data.Synchronize();
            string device = devices.GetDeviceId();

            data.ResetAllValues();                            // resets, then merges the save made above
            // ResetAllValues gives this device a new id, so the old save cannot refill its values.
            Assert.NotEqual(device, devices.GetDeviceId());
            string cleared = "0 | 0 | 0 | 0 | False | ";
            Assert.Equal(cleared, Snapshot(data, item));
            Assert.Equal(cleared, Snapshot(Boot(), item));
        }
    }
}
