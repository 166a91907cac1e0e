/*
 * Runs the host program's garage through typed taps and screen dumps, then tests the unlock,
 * stored-configuration and car-browsing rules in-process against the shared engine. GarageTests
 * reads its evidence from the printed output. After cuts out the lines one command printed, Slots
 * reads a screen's grid keys in draw order, and the Part indexes count the typed screen commands
 * in order. GarageRulesTests builds the assets once and then works directly on PlayerData,
 * PlayerPrefs and GameDataManager. Because that state is shared, each of its tests makes or picks
 * items that no other test there touches, and it restores what it swaps.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 4's jobs, each from the start command with typed input, then the rules the garage rests on. A new player
    /// has 1000 coins and owns the first car, Compact (free); the next car, Coupe, costs 600. Each garage slot is named
    /// after its item and marked "(selected)" while the panel draws it enlarged; a car's "Paint" label names the
    /// texture its body is painted with.
    /// </summary>
    public class GarageTests
    {
        /// <summary>What came back after the first typed command that reads so, up to the next command.</summary>
        static string After(string output, string command)
        {
            // Split cuts at every "> command" line, and element 1 is the text after the first one;
            // if the command was never typed there is no element 1 and the index throws, which
            // fails the test.
            string part = output.Split("> " + command + "\n")[1];
            // The text is also cut at the next prompt of any command, so a different command typed
            // between two identical ones ends the part there.
            int next = part.IndexOf("\n> ", StringComparison.Ordinal);
            // With no later command, the part runs to the end of the output.
            return next < 0 ? part : part.Substring(0, next);
        }

        /// <summary>The keys of the slots a screen shows, in the order they are drawn.</summary>
        static string[] Slots(string screen)
        {
            // The capture is the path segment just before "/Name:" under any Grid, so the keys
            // come back in the order their lines were printed; a "(selected)" suffix sits after
            // the colon and is not captured.
            return Regex.Matches(screen, @"\[screen\] \S+/Grid/(\w+)/Name:").Select(m => m.Groups[1].Value).ToArray();
        }

        // ---- the jobs ----

        [Fact]
        public void ALockedCarIsUnlockedWithEnoughCoinsAndStaysUnlockedAtTheNextStart()
        {
            HostRun run = new HostRun();
            // The first screen shows Coupe still locked; the second shows it after the unlock. The
            // second start taps NextCarButton again because this test reopens the menu on the
            // browsed car.
            string output = run.Start("tap GarageButton", "tap NextCarButton", "screen", "tap UnlockButton", "screen");
            string next = run.Start("tap GarageButton", "tap NextCarButton", "screen");

            // Part 1 is the first screen, with Coupe's 600 price on the purchase footer.
            Assert.Contains("[screen] Canvas/CarMenu/FooterPurchase/UnlockButton/Price: 600", Part(output, 1));
            string unlock = After(output, "tap UnlockButton");
            Assert.Contains("[sound] UnlockCar", unlock);
            // 1000 - 600 leaves the 400 printed as a ui update right after the unlock.
            Assert.Contains("[ui] Canvas/CarMenu/Coins: 400", unlock);
            // After the unlock the normal footer with Play replaces the purchase footer.
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(output, 2));
            // The balance read back at a start is BootTests' (the remembered car's test).
            Assert.Contains("Coupe(Clone)/Mesh/Plate: Coupe", Part(next, 1));
            // Coupe is still owned at the next start, because its footer shows Play and no price.
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(next, 1));
        }

        [Fact]
        public void BrowsingShowsThePickupAndTheIceTruckWithoutAnError()
        {
            // Counting Compact as the first car, four NextCarButton taps land on the fifth,
            // IceTruck; the test checks that the browse passes the cars before it without an
            // exception line.
            string output = new HostRun().Start("tap GarageButton", "tap NextCarButton", "tap NextCarButton", "tap NextCarButton",
                "tap NextCarButton", "screen");

            Assert.Contains("[screen] CarPlatform/Models/Anchor/IceTruck(Clone)/Mesh/Plate: IceTruck", Part(output, 1));
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void WithTooFewCoinsTheUnlockFailsWithItsSoundAndChangesNothing()
        {
            // Chrome costs 600 (1000 leaves 400), so Coupe's 600 is then out of reach.
            string output = new HostRun().Start("tap GarageButton", "tap WheelTab", "tap Chrome", "tap WheelUnlockButton",
                "tap NextCarButton", "tap UnlockButton", "screen");

            Assert.Contains("[ui] Canvas/CarMenu/Coins: 400", After(output, "tap WheelUnlockButton"));
            string failed = After(output, "tap UnlockButton");
            Assert.Contains("[sound] UnlockFailed", failed);
            // Neither the unlock sound nor any Coins line may follow the failed tap, so the
            // balance was not even reprinted.
            Assert.DoesNotContain("UnlockCar", failed);
            Assert.DoesNotContain("Coins", failed);
            Assert.Contains("[screen] Canvas/CarMenu/Coins: 400", Part(output, 1));
            Assert.Contains("[screen] Canvas/CarMenu/FooterPurchase/UnlockButton/Price: 600", Part(output, 1));
            // Coupe stays locked, so no Play button is shown.
            Assert.DoesNotContain("PlayButton", Part(output, 1));
        }

        [Fact]
        public void AFreeItemIsChosenAtOnceAPricedOneAfterItsUnlockAndTheCarsChoiceComesBackAfterARestart()
        {
            HostRun run = new HostRun();
            // A trace of the coins: blue is free and shows at once; gold costs 400 (1000 → 600);
            // Sport costs 250 (600 → 350); Offroad's 1200 is only shown, never bought; Jump is
            // free. quit ends the start with these choices stored.
            string output = run.Start("tap GarageButton", "tap blue", "tap gold", "screen", "tap ColorUnlockButton",
                "tap WheelTab", "tap Sport", "tap WheelUnlockButton", "tap Offroad", "screen", "tap PowerUpTab", "tap Jump", "quit");
            // The three screens of the next start show the paint, wheel and power-up grids of the
            // same car, in that order.
            string next = run.Start("tap GarageButton", "screen", "tap WheelTab", "screen", "tap PowerUpTab", "screen");

            // The Paint label names Compact's body texture for the tapped colour, and it updates
            // before any unlock because blue is free.
            Assert.Contains("[ui] CarPlatform/Models/Anchor/Compact(Clone)/Mesh/Paint: Compact_blue", After(output, "tap blue"));
            // gold is marked selected while still locked, and its 400 price is on the unlock
            // button.
            Assert.Contains("Grid/gold/Name: gold (selected)", Part(output, 1));
            Assert.Contains("[screen] Canvas/CarMenu/CarConfig/ColorPanel/ColorUnlockButton/Price: 400", Part(output, 1));
            string color = After(output, "tap ColorUnlockButton");
            Assert.Contains("[sound] UnlockColor", color);
            Assert.Contains("[ui] Canvas/CarMenu/Coins: 600", color);
            Assert.Contains("[ui] Canvas/CarMenu/Coins: 350", After(output, "tap WheelUnlockButton"));
            // The second screen is taken with Offroad selected, showing its 1200 price, which the
            // 350 left cannot pay.
            Assert.Contains("[screen] Canvas/CarMenu/CarConfig/WheelPanel/WheelUnlockButton/Price: 1200", Part(output, 2));

            // Gold and Sport were unlocked, Offroad was only looked at; the free Jump was chosen by the tap alone.
            Assert.Contains("Grid/gold/Name: gold (selected)", Part(next, 1));
            Assert.Contains("Compact(Clone)/Mesh/Paint: Compact_gold", Part(next, 1));
            Assert.Contains("Grid/Sport/Name: Sport (selected)", Part(next, 2));
            Assert.Contains("Grid/Jump/Name: Jump (selected)", Part(next, 3));
        }

        [Fact]
        public void ATankOffersItsWheelsButNoPaintOrPowerUpChoice()
        {
            // A Tank selection is stored with a 10000-coin save, so the UnlockButton tap can buy
            // it.
            HostRun run = new HostRun().WithPrefs(new Dictionary<string, string>
            {
                ["selection.car"] = "Tank",
                [GameGlobals.playerDataPrefsKey] = SaveWithCoins(10000),
            });
            // Both screens come after the Tank is owned: one before the tab taps and one after the
            // taps on ColorTab and PowerUpTab.
            string output = run.Start("tap GarageButton", "tap UnlockButton", "screen", "tap ColorTab", "tap PowerUpTab", "screen");

            Assert.Contains("Tank(Clone)/Mesh/Plate: Tank", Part(output, 1));
            // On both screens the wheel panel stays up with Standard selected, and no paint or
            // power-up panel appears.
            foreach (string screen in new[] { Part(output, 1), Part(output, 2) })
            {
                Assert.Contains("[screen] Canvas/CarMenu/CarConfig/WheelPanel/Grid/Standard/Name: Standard (selected)", screen);
                Assert.DoesNotContain("ColorPanel", screen);
                Assert.DoesNotContain("PowerUpPanel", screen);
            }
            // The two tab taps' outputs are joined so that one check covers both: neither tab
            // reacts with its sound.
            Assert.DoesNotContain("[sound] SelectTab", After(output, "tap ColorTab") + After(output, "tap PowerUpTab"));
        }

        [Fact]
        public void PlayDrivesTheCarWithTheChosenPaintWheelsAndPowerUp()
        {
            // Sport is bought on top of the free blue and the free Jump, then PlayButton starts a
            // run and three seconds pass before the screen dump.
            string output = new HostRun().Start("tap GarageButton", "tap blue", "tap WheelTab", "tap Sport", "tap WheelUnlockButton",
                "tap PowerUpTab", "tap Jump", "tap PlayButton", "wait 3", "screen", "tap ActionButton");

            // The car built for the run gets the chosen wheel under its model name.
            Assert.Contains("Replacing wheel with: WheelSport", After(output, "wait 3"));
            // The race car's Plate and Paint lines carry the garage's car and colour.
            Assert.Contains("[screen] CarMeshes/Mesh/Plate: Compact", Part(output, 1));
            Assert.Contains("[screen] CarMeshes/Mesh/Paint: Compact_blue", Part(output, 1));
            // The jump power-up brings the HUD's action button; tapping it makes the car jump.
            Assert.Contains("[screen] HUD/ActionButton/Caption: Action", Part(output, 1));
            // The Jump sound after ActionButton shows that the power-up chosen in the garage
            // reached the run.
            Assert.Contains("[sound] Jump", After(output, "tap ActionButton"));
        }

        [Fact]
        public void ALockedCarShowsThePurchaseFooterAndCancelReturnsToTheLastUnlockedCarElseTheFirst()
        {
            // First start: blue on Compact, then browse to the locked Coupe (screen 1) and Cancel
            // back to Compact (screen 2). Next, unlock Coupe, browse on to the next car and
            // Cancel: the last unlocked car is now Coupe (screen 3).
            string output = new HostRun().Start("tap GarageButton", "tap blue", "tap NextCarButton", "screen", "tap CancelButton", "screen",
                "tap NextCarButton", "tap UnlockButton", "tap NextCarButton", "tap CancelButton", "screen");
            // The second start opens on a stored selection of Coupe that this player does not own,
            // so Cancel has no unlocked choice to go back to and falls to the first car.
            string locked = new HostRun().WithPrefs(new Dictionary<string, string> { ["selection.car"] = "Coupe" })
                .Start("tap GarageButton", "screen", "tap CancelButton", "screen");

            Assert.Contains("[screen] Canvas/CarMenu/FooterPurchase/CancelButton/Label: Cancel", Part(output, 1));
            Assert.DoesNotContain("PlayButton", Part(output, 1));
            // The car comes back with the paint chosen for it.
            Assert.Contains("Compact(Clone)/Mesh/Paint: Compact_blue", Part(output, 2));
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(output, 2));
            Assert.Contains("Coupe(Clone)/Mesh/Plate: Coupe", Part(output, 3));
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(output, 3));

            Assert.Contains("Coupe(Clone)/Mesh/Plate: Coupe", Part(locked, 1));
            Assert.Contains("[screen] Canvas/CarMenu/FooterPurchase/UnlockButton/Price: 600", Part(locked, 1));
            Assert.Contains("Compact(Clone)/Mesh/Plate: Compact", Part(locked, 2));
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(locked, 2));
        }

        // ---- the rules ----

        [Fact]
        public void PanelsListTheirItemsCheapestFirstWithTheEmptyPowerUpFirstOfAll()
        {
            // Each tap selects an item without buying it, and each following screen shows that
            // item's price. That gives nine priced screens: black and gold, Sport, Chrome and
            // Offroad, then Magnet, Boost, Blow and Explosive, after PowerUpPageNext turns the
            // power-up page.
            string output = new HostRun().Start("tap GarageButton", "tap black", "screen", "tap gold", "screen",
                "tap WheelTab", "tap Sport", "screen", "tap Chrome", "screen", "tap Offroad", "screen",
                "tap PowerUpTab", "tap Magnet", "screen", "tap Boost", "screen",
                "tap PowerUpPageNext", "tap Blow", "screen", "tap Explosive", "screen");

            // Screen 1 shows the whole colour grid, screen 3 the wheel grid, and screen 6 the
            // first power-up page, with NoPowerUp ahead of every priced item.
            Assert.Equal(new[] { "red", "blue", "black", "gold" }, Slots(Part(output, 1)));
            Assert.Equal(new[] { "Standard", "Sport", "Chrome", "Offroad" }, Slots(Part(output, 3)));
            Assert.Equal(new[] { "NoPowerUp", "Jump", "Magnet", "Boost" }, Slots(Part(output, 6)));
            // Screen 8 is the second power-up page, which holds only the last two.
            Assert.Equal(new[] { "Blow", "Explosive" }, Slots(Part(output, 8)));
            // The price each tapped item shows rises along its panel (the host lists wheels and power-ups by name).
            int[] prices = Enumerable.Range(1, 9)
                .Select(n => int.Parse(Regex.Match(Part(output, n), @"UnlockButton/Price: (\d+)").Groups[1].Value)).ToArray();
            // The slices group the prices by panel: [0..2] colours, [2..5] wheels, [5..9]
            // power-ups. A panel passes only if sorting and removing duplicates leaves it
            // unchanged, that is, if it strictly rises; the wheels' 250, 600, 1200 pass.
            foreach (int[] panel in new[] { prices[0..2], prices[2..5], prices[5..9] })
                Assert.Equal(panel.OrderBy(p => p).Distinct(), panel);
        }
    }

    /// <summary>
    /// The unlock, configuration and browsing rules in-process, on the program's own assets (Assets.Build: cars, wheels
    /// and power-ups). PlayerPrefs and PlayerData are shared by the tests here, so each uses items of its own.
    /// </summary>
    [Collection("Engine")]
    public class GarageRulesTests
    {
        /// <summary>
        /// The static constructor builds the assets once for the class, before any of its tests
        /// touch PlayerData or GameDataManager.
        /// </summary>
        static GarageRulesTests()
        {
            EngineHost.BuildAssets(Host.Assets.Build);
        }

        static WheelInfo Wheel(int price)
        {
            WheelInfo wheel = ScriptableObject.CreateInstance<WheelInfo>();
            // A fresh Guid gives each wheel a name, and so an item id, that no earlier test or run
            // has stored.
            wheel.modelName = "wheel" + Guid.NewGuid().ToString("N");
            wheel.unlockPrice = price;
            return wheel;
        }

        [Fact]
        public void AnItemPricedZeroOrLessIsFreeChargesNothingAndStoresNothing()
        {
            // Every onUnlocked announcement made while subscribed lands in this list, and the list
            // must stay empty for both free wheels.
            var unlocked = new List<IUnlockable>();
            using (Unlockable.onUnlocked.Subscribe(unlocked.Add))
            {
                long coins = PlayerData.Instance.Coins.TotalValue;
                foreach (WheelInfo wheel in new[] { Wheel(0), Wheel(-5) })
                {
                    bool shown = false;
                    // OnceUnlocked must report true at once, since shown is read on the next line
                    // with no frame in between.
                    wheel.OnceUnlocked().Subscribe(value => shown = value);
                    Assert.True(wheel.IsUnlocked() && shown);
                    Assert.True(wheel.Unlock());
                    // Unlock succeeds, yet PlayerData keeps no entry, and the balance read before
                    // the loop is unchanged after it.
                    Assert.False(PlayerData.Instance.IsItemUnlocked(wheel.itemId));
                }
                Assert.Equal(coins, PlayerData.Instance.Coins.TotalValue);
            }
            Assert.Empty(unlocked);
        }

        /// <summary>Charging at the exact price and failing without the coins are PlayerDataRulesTests' (UnlockItemWithCoins)
        /// and WithTooFewCoinsTheUnlockFailsWithItsSoundAndChangesNothing's (the failure announced).</summary>
        [Fact]
        public void UnlockingAnUnlockedItemAgainChargesAndAnnouncesNothing()
        {
            var unlocked = new List<IUnlockable>();
            var failed = new List<IUnlockable>();
            // Crediting 10 makes the balance at least 10, so the price set to the whole balance is
            // never zero, which would make the wheel free.
            PlayerData.Instance.Coins.CreditAmount(10);
            // For example, a balance of 990 becomes 1000, the wheel costs 1000, and the first
            // Unlock leaves 0.
            WheelInfo owned = Wheel((int)PlayerData.Instance.Coins.TotalValue);
            using (Unlockable.onUnlocked.Subscribe(unlocked.Add))
            using (Unlockable.onUnlockFailed.Subscribe(failed.Add))
            {
                // The first Unlock charges the whole balance and announces the wheel once.
                Assert.True(owned.Unlock());
                Assert.True(owned.Unlock());      // owned: neither charged (there is nothing left) nor failed
            }
            Assert.Equal(new IUnlockable[] { owned }, unlocked);
            Assert.Empty(failed);
            Assert.True(owned.IsUnlocked());
            Assert.Equal(0, PlayerData.Instance.Coins.TotalValue);
        }

        [Fact]
        public void ACarModelWithNoModelRootFailsItsCheckWithTheBodyAndWheelsMissing()
        {
            CarModel model = ScriptableObject.CreateInstance<CarModel>();
            model.PrepareWheels(2);
            var errors = new List<string>();

            // With no model root, both the body and the wheels prepared for by PrepareWheels(2)
            // are reported. The errors list must hold exactly these two messages in this order,
            // and the check returns false.
            Assert.False(model.VerifyModel(errors, new List<string>()));
            Assert.Equal(new[] { "body missing", "one or more wheels missing" }, errors);
        }

        [Fact]
        public void EachCarReadsItsOwnStoredChoiceDropsWhatIsLockedOrUnknownAndWithNothingStoredChoosesNothing()
        {
            // With nothing stored for Coupe, all three choices are null, and reading them must not
            // create the key.
            CarConfiguration none = new CarSelection("Coupe").configuration;
            Assert.Equal(((string)null, (string)null, (string)null), (none.color, none.wheels, none.powerup));
            Assert.False(PlayerPrefs.HasKey("cars.coupe.config"));

            // Purple (250) and Sport (250) are priced and not unlocked here; blue and Jump are free; Rims is no wheel.
            PlayerPrefs.SetString("cars.coupe.config", "{\"color\":\"purple\",\"wheels\":\"Sport\",\"powerup\":\"Jump\"}");
            // Compact's stored empty power-up stands as an empty string, apart from a missing one.
            PlayerPrefs.SetString("cars.compact.config", "{\"color\":\"blue\",\"wheels\":\"Rims\",\"powerup\":\"\"}");

            // Each CarSelection reads only its own car's key, so Coupe's stored JSON cannot leak
            // into Compact.
            CarConfiguration coupe = new CarSelection("Coupe").configuration;
            CarConfiguration compact = new CarSelection("Compact").configuration;

            // The priced, not-yet-unlocked purple and Sport are read back as null, while the free
            // Jump is kept.
            Assert.Equal(((string)null, (string)null, "Jump"), (coupe.color, coupe.wheels, coupe.powerup));
            // The unknown wheel Rims is dropped while the free blue is kept.
            Assert.Equal(("blue", (string)null, ""), (compact.color, compact.wheels, compact.powerup));
            // What was dropped is gone from the store as well.
            CarConfiguration stored = CarConfiguration.FromJsonString(PlayerPrefs.GetString("cars.coupe.config"));
            Assert.True(string.IsNullOrEmpty(stored.color) && string.IsNullOrEmpty(stored.wheels));
            Assert.Equal("Jump", stored.powerup);
        }

        [Fact]
        public void WithASingleCarThePreviousAndTheNextCarAreThatCar()
        {
            // Takes the active manager's first car and builds a collection whose only prefab is
            // that car, keyed by its model name.
            PlayerCar only = GameDataManager.Active.PlayerCars.GetObject(0);
            PlayerCarPrefabCollection cars = Host.Make.Set(ScriptableObject.CreateInstance<PlayerCarPrefabCollection>(), "m_Prefabs",
                new[] { new PrefabCollection.Entry { name = only.unlockable.modelName, prefab = only.gameObject } });
            cars.UpdatePrefabs();
            // The previous manager is kept so the finally block can restore it for the other tests
            // sharing the engine.
            GameDataManager previous = GameDataManager.Active;
            // A fresh GameDataManager holding the one-car collection becomes active, which makes
            // this car the only one the controller can browse to.
            Host.Make.Set(ScriptableObject.CreateInstance<GameDataManager>(), "m_PlayerCars", cars).MakeActive();
            CarPlatformController controller = new GameObject("CarMenu", typeof(CarPlatformController)).GetComponent<CarPlatformController>();
            try
            {
                controller.selectedCar = new CarSelection(only.unlockable.modelName);
                // Stepping back or forward from the only car must wrap to that same car.
                controller.SelectPrevCar();
                Assert.Equal(only.unlockable.modelName, controller.selectedCar.modelName);
                controller.SelectNextCar();
                Assert.Equal(only.unlockable.modelName, controller.selectedCar.modelName);
            }
            finally
            {
                // Restores the shared manager first. The controller is then destroyed, and a frame
                // is run, because Unity's Destroy only takes effect at the end of a frame.
                previous.MakeActive();
                UnityEngine.Object.Destroy(controller.gameObject);
                EngineHost.Frame();
            }
        }
    }
}
