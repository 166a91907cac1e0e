/*
 * Runs the host with NO_MENU_SCENE=1, where the menu is a 3D garage inside the Game scene, and
 * checks it by typed taps, keys, screen touches and screen dumps. Classic makes each run and can
 * switch ad fills off. Saves and prefs seeded through WithPrefs and Save set up coins, cars and
 * test drives. After cuts out one command's printed lines, and SavedPref, SavedStatistic and
 * Container read back what the run stored. Runs are chained from fixed command arrays, so a
 * game-over screen is reached by playing into the centre barrier.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 13's jobs: the second start (NO_MENU_SCENE=1), where MainMenu's 3D garage in the Game scene is the menu,
    /// each from the start command with typed input; then the rules they rest on. A new player has 1000 coins; the
    /// first run is the tutorial in lane 3, and three lanes to the left run into the centre barrier.
    /// </summary>
    public class MainMenuTests
    {
        /// <summary>Screen points of the default view (the menu car, the colour button right of it) and of the garage
        /// view's parking spaces, in car order (README).</summary>
        const string kOpenGround = "touch 960 488";
        /// <summary>
        /// kColourUp is the point right of the car that changes its colour; kSpaces holds eight
        /// points, one per parking space, so kSpaces[1] is the second car.
        /// </summary>
        const string kColourUp = "touch 1391 488";
        static readonly string[] kSpaces = { "touch 385 505", "touch 550 505", "touch 714 505", "touch 878 505", "touch 1042 505", "touch 1206 505", "touch 1370 505", "touch 1535 505" };

        /// <summary>A first run started with Return that ends at the centre barrier.</summary>
        static readonly string[] kBarrierRun = { "wait 1", "key Return", "wait 4", "key A", "wait 1", "key A", "wait 1", "key A", "wait 15" };
        /// <summary>
        /// Three taps on TapToContinue, each followed by a three-second wait, step past the screens
        /// shown after a rewarded video.
        /// </summary>
        static readonly string[] kTapThrough = { "tap TapToContinue", "wait 3", "tap TapToContinue", "wait 3", "tap TapToContinue", "wait 3" };

        static HostRun Classic(bool fill = true)
        {
            HostRun run = new HostRun();
            // NO_MENU_SCENE selects the second start; ADS_NO_FILL is set only when fill is false,
            // to make ad requests come back empty.
            run.Environment["NO_MENU_SCENE"] = "1";
            if (!fill)
                run.Environment["ADS_NO_FILL"] = "1";
            return run;
        }

        /// <summary>What the program printed after the command, up to the next command.</summary>
        static string After(string output, string command)
        {
            // Unlike GarageTests' After, the slice begins at the command's own prompt line, so the
            // prompt is part of what it returns.
            int start = output.IndexOf("> " + command + "\n");
            // A command that was never typed fails here with its name in the message, instead of
            // as an index error.
            Assert.True(start >= 0, "no command " + command);
            // The search for the next prompt starts one character past this one, so it finds the
            // following command rather than this one.
            int end = output.IndexOf("\n> ", start + 1);
            return end < 0 ? output.Substring(start) : output.Substring(start, end - start);
        }

        // ---- the jobs ----

        [Fact]
        public void TheDefaultViewShowsTheSavedCarBestCrashAndDynamiteAndATapOnOpenGroundRacesItInThePaintChosen()
        {
            HostRun run = Classic().WithPrefs(new Dictionary<string, string>
            {
                [GameGlobals.playerDataPrefsKey] = Save(data =>
                {
                    // The seeded save owns Coupe, bought for 600 out of 1000, and records a best
                    // crash of 12345 and two sticks of dynamite.
                    data.UnlockItem("Coupe", new PlayerBalance(data, "Coins", 1000), 600);
                    new PlayerValue(data, "BestCrash").Value = 12345;
                    data.PurchaseStackableItem(new PlayerStackableItem(data, "Dynamite", 0).itemId, 2, null, 0);
                }),
                ["vault.CarModel"] = "Coupe",
            });
            // Screen 1 is the default view; screen 2 follows the colour touch; the touch on open
            // ground then starts a race.
            string output = run.Start("wait 1", "screen", kColourUp, "screen", kOpenGround, "wait 3", "quit");

            Assert.Contains("[screen] Coupe/Mesh/Plate: Coupe", Part(output, 1));
            // The best crash is shown in dollars with thousands separators: 12345 is shown as
            // $12,345.
            Assert.Contains("[screen] MainMenuObject/BestScore: Best: $12,345", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/BuyDynamiteButton/DynamiteLabel: 2", Part(output, 1));
            Assert.Contains("[screen] Coupe/Mesh/Paint: Coupe_graphite", Part(output, 2));
            Assert.Matches(@"game\.start \{car=Coupe,", After(output, kOpenGround));
            // The colour change and the car are both stored under the prefs keys the menu reads at
            // the next start.
            Assert.Equal("graphite", SavedPref(run, "Color_Coupe"));
            Assert.Equal("Coupe", SavedPref(run, "vault.CarModel"));
        }

        [Fact]
        public void PlayAgainStartsTheNextRunWithNoTapAndBackShowsTheDefaultViewWithTheNewBalanceAndBestCrash()
        {
            // The second barrier run skips kBarrierRun's first two steps, "wait 1" and "key
            // Return", because PlayAgain starts the run without that input.
            string output = Classic(fill: false).Start(Commands(kBarrierRun, new[] { "tap PlayAgainButton" }, kBarrierRun.Skip(2).ToArray(), new[] { "tap BackButton", "wait 3", "screen" }));

            string again = output.Substring(output.IndexOf("> tap PlayAgainButton"));
            // The game.start checked is the one printed between the PlayAgain tap and the first
            // key press of the second run.
            Assert.Matches(@"game\.start \{car=Compact, num=1,", again.Substring(0, again.IndexOf("> key")));
            // Each game.end line gives its damage d and coins c; there must be exactly two, one
            // for each run.
            long[] damage = Regex.Matches(output, @"game\.end \{[^}]*\bd=(\d+)").Select(m => long.Parse(m.Groups[1].Value)).ToArray();
            long coins = Regex.Matches(output, @"game\.end \{[^}]*\bc=(\d+)").Sum(m => long.Parse(m.Groups[1].Value));
            Assert.Equal(2, damage.Length);
            // The best crash is the higher of the two runs' damages, formatted "#,0", so 12345
            // shows as $12,345.
            Assert.Contains("[screen] MainMenuObject/BestScore: Best: $" + damage.Max().ToString("#,0"), Part(output, 1));
            // The balance adds both runs' coins to the starting 1000.
            Assert.Contains("[screen] MenuCanvas/Coins: " + (1000 + coins), Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/MainGroup/GoButton/Label: Race", Part(output, 1));
        }

        [Fact]
        public void TheGarageSellsTheCarTappedAsksForTheMissingCoinsAndStartsAnUnlockedOne()
        {
            HostRun run = Classic();
            // A trace: Coupe (space 2) costs 600, and buying it leaves 400. The eighth car then
            // asks for 2600 more, so it costs 3000. Visit opens the store and Escape returns, and
            // a new tap on Coupe with BuyStartButton now starts a race instead of buying.
            string output = run.Start("wait 1", "tap GarageButton", "wait 2", kSpaces[1], "screen", "tap BuyStartButton", "screen",
                kSpaces[7], "tap BuyStartButton", "tap Visit", "wait 4", "key Escape", "wait 3", "screen", kSpaces[1], "tap BuyStartButton", "wait 4", "quit");

            Assert.Contains("[screen] MenuCanvas/GarageGroup/BuyStartButton/Price: 600", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/GarageItems/CoupeSpace/Mark: Checked", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/Coins: 400", Part(output, 2));
            Assert.Contains("[screen] MenuCanvas/GarageGroup/BuyStartButton/GoIcon/Label: Go", Part(output, 2));
            // The missing amount is the price less the balance: 3000 - 400 = 2600.
            Assert.Contains("[dialog] Not enough coins: You need 2600 more coins", Part(output, 2));
            Assert.Contains("Analytics.CustomEvent menu.store", After(output, "tap Visit"));
            Assert.Contains("[screen] MenuCanvas/GarageGroup/ShopButton/Label: Shop", Part(output, 3));
            Assert.Matches(@"game\.start \{car=Coupe,", Part(output, 3));
            var saved = Container();
            // The stored save is loaded back to check that only the bought car is unlocked.
            Assert.True(saved.LoadSave(run));
            Assert.True(saved.IsItemUnlocked("Coupe"));
            Assert.False(saved.IsItemUnlocked("Tank"));
        }

        [Fact]
        public void TheDynamiteBoxSellsAStickForItsCostOrAsksForTheMissingCoins()
        {
            HostRun rich = Classic();
            string bought = rich.Start("wait 1", "tap BuyDynamiteButton", "screen", "quit");
            HostRun poor = Classic().WithPrefs(new Dictionary<string, string>
            {
                [GameGlobals.playerDataPrefsKey] = Save(data => new PlayerBalance(data, "Coins", 1000).DebitAmount(970)),
            });
            string refused = poor.Start("wait 1", "tap BuyDynamiteButton", "screen");

            Assert.Contains("[screen] MenuCanvas/BuyDynamiteButton/DynamiteLabel: 1", Part(bought, 1));
            // A stick costs 50: 1000 → 950 for the rich player, and 50 - 30 = 20 missing for the
            // poor one, who keeps 0 sticks.
            Assert.Contains("[screen] MenuCanvas/Coins: 950", Part(bought, 1));
            Assert.Equal(1, SavedStatistic(rich, "DynamiteTotal"));
            Assert.Contains("[dialog] Not enough coins: You need 20 more coins", refused);
            Assert.Contains("[screen] MenuCanvas/BuyDynamiteButton/DynamiteLabel: 0", Part(refused, 1));
        }

        [Fact]
        public void TheShopViewShowsTheStoreAndItsButtonsAndBackGoesToTheGarage()
        {
            // Screen 1 is the shop view, screen 2 follows Back, and screen 3 comes after Visit was
            // answered from the shop view reached through the eighth car's missing-coins dialog.
            string output = Classic().Start("wait 1", "tap GarageButton", "wait 2", "tap ShopButton", "wait 4", "screen", "tap ShopBackButton", "wait 3", "screen",
                kSpaces[7], "tap BuyStartButton", "tap ShopButton", "wait 4", "tap Visit", "tap ShopBackButton", "wait 3", "screen");

            // Part 0 holds what was printed before the first screen, where the store event must
            // have been sent.
            Assert.Contains("Analytics.CustomEvent menu.store", Part(output, 0));
            Assert.Contains("[screen] MainMenuObject/Store/coins.large/Meshes/Label: Chest of coins", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/ShopItems/coins.large/Label: Chest of coins", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/ShopGroup/OffersButton/Label: Offers", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/GarageGroup/BuyStartButton/GoIcon/Label: Go", Part(output, 2));
            // Once back in the garage, no Store object lines are printed.
            Assert.DoesNotContain("/Store/", Part(output, 2));
            // Visit answered in the shop asks for the view already shown; Back still goes to the garage.
            Assert.Contains("[screen] MenuCanvas/GarageGroup/ShopButton/Label: Shop", Part(output, 3));
            Assert.DoesNotContain("/Store/", Part(output, 3));
        }

        [Fact]
        public void AWonTestDriveWaitsUnderItsCrateDrivesOnceAndThenIsPromotedInTheGarageOnce()
        {
            HostRun run = Classic();
            // The video after the barrier run wins a test drive. PlayAgain then offers it, and the
            // screen is taken under its crate and message. OK and a touch on open ground drive the
            // won car.
            string won = run.Start(Commands(kBarrierRun, new[] { "tap WatchVideoButton", "wait 4" }, kTapThrough,
                new[] { "tap PlayAgainButton", "wait 1", "tap WatchTestDriveButton", "wait 3", "screen", "tap OK", kOpenGround, "wait 5", "quit" }));
            // vault.Promote names the car the drive was won for, which must be one of the cars
            // that can be test-driven.
            string car = SavedPref(run, "vault.Promote");
            // The two later starts check that the drive is spent: the first shows the garage
            // promotion, the second shows neither the promotion nor a car.selected event.
            string promoted = run.Start("wait 3", "screen", "quit");
            string after = run.Start("wait 3", "screen");

            Assert.Contains(car, PlayerCar.ksTestableCars);
            Assert.Contains("[screen] TestDriveCrate(Clone)/Label: Crate", Part(won, 1));
            Assert.Contains("[screen] MessageBox/Text: Congratulations!: You have won a test drive!", Part(won, 1));
            Assert.Matches(@"game\.start \{car=" + car + ",", Part(won, 1));
            // An empty stored test drive after the drive means it can be driven only once.
            Assert.Equal("", SavedPref(run, "vault.TestDrive"));
            // The test drive unlocked nothing: the next start shows the default car, and the garage the promoted one.
            Assert.DoesNotContain("won a test drive", promoted);
            Assert.Contains("[screen] Compact/Mesh/Plate: Compact", Part(promoted, 1));
            Assert.Contains("[screen] MenuCanvas/GarageItems/" + car + "Space/Mark: Checked", Part(promoted, 1));
            Assert.Contains("[screen] MenuCanvas/MainGroup/GoButton/Label: Race", Part(after, 1));
            Assert.DoesNotContain("car.selected", after);
        }

        [Fact]
        public void ChoosingAnotherCarInTheGarageLosesTheTestDriveAndItsCrate()
        {
            HostRun run = Classic().WithPrefs(new Dictionary<string, string> { ["vault.TestDrive"] = "Coupe" });
            // A seeded Coupe test drive; touching Compact's space (kSpaces[0]) brings the alert,
            // and screen 1 is taken while the crate is still shown. Continue then gives up the
            // drive.
            string output = run.Start("wait 1", "tap GarageButton", "wait 3", kSpaces[0], "screen", "tap Continue", "wait 1", "screen", "quit");

            Assert.Contains("[dialog] Alert: If you choose another car, you lose your test drive.", output);
            Assert.Contains("[screen] TestDriveCrate(Clone)/Label: Crate", Part(output, 1));
            Assert.Contains("[screen] MenuCanvas/GarageItems/CompactSpace/Mark: Checked", Part(output, 2));
            Assert.DoesNotContain("TestDriveCrate", Part(output, 2));
            // Giving up the drive also empties its stored entry.
            Assert.Equal("", SavedPref(run, "vault.TestDrive"));
        }

        [Fact]
        public void BackFromGameOverShowsTheCachedInterstitialButPlayAgainAndNoFillShowNone()
        {
            // Declining the video leaves the game-over screen, where Back or PlayAgain is then
            // tapped.
            string[] declined = Commands(kBarrierRun, new[] { "tap DeclineVideoButton", "wait 3" });
            string back = Classic().Start(Commands(declined, new[] { "tap BackButton", "wait 3" }));
            string again = Classic().Start(Commands(declined, new[] { "tap PlayAgainButton", "wait 4" }));
            // With fills off, the interstitial request reports no fill and nothing is shown.
            string noFill = Classic(fill: false).Start(Commands(kBarrierRun, new[] { "tap BackButton", "wait 3" }));

            // The search starts at the Back tap, so an interstitial shown before it does not
            // count.
            Assert.Contains("[ads] Interstitial shown for menu", back.Substring(back.IndexOf("> tap BackButton")));
            Assert.Matches(@"game\.start \{car=Compact, num=1,", again);
            Assert.DoesNotContain("Interstitial shown", again);
            Assert.Contains("[ads] Interstitial requested for menu: no fill", noFill);
            Assert.DoesNotContain("Interstitial shown", noFill);
        }

        [Fact]
        public void TheTutorialsTooltipTextShowsInAFirstRun()
        {
            string output = Classic().Start("wait 1", "key Return", "wait 4", "screen");

            Assert.Contains("[screen] HUD/Tooltip/Text: Swipe left or right to change lanes", Part(output, 1));
        }

        // ---- the rules ----

        [Fact]
        public void TheMenuShowsTheDefaultCarForNoSavedCarAnUnknownOneOrALockedOne()
        {
            // The three cases are no stored car, a name that is no car, and Tank, which a new
            // player does not own; each falls back to Compact.
            foreach (string saved in new[] { null, "Zeppelin", "Tank" })
            {
                HostRun run = Classic();
                // WithPrefs is called for its effect on run; its return value is not used.
                if (saved != null)
                    run.WithPrefs(new Dictionary<string, string> { ["vault.CarModel"] = saved });
                string output = run.Start("wait 1", "screen");

                Assert.Contains("[screen] Compact/Mesh/Plate: Compact", Part(output, 1));
            }
        }
    }
}
