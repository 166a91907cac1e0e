/*
 * Drives the game end to end through HostRun with scripted commands and checks its log, then
 * checks the offer, time-lock and interstitial rules in-process. The end-to-end tests join the
 * fixed arrays kPlay, kFirstGameOver and kTapThrough with their own steps through Commands, and
 * assert on numbered parts of the output taken by Part. The in-process class shares PlayerData,
 * PlayerPrefs, TimeManager and the ad network between tests. So NextGame clears the offer flags
 * before a test, and the tests that unlock items call Boot again at the end.
 */
using System;
using System.Linq;
using StandIn.Ads;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 6's jobs, each from the start command with typed input. A new player's first run is the tutorial; three
    /// lane changes to the left run it into the centre barrier. A new player has no dynamite, so the first post-game
    /// offer is dynamite; the ad network stand-in fills every request unless ADS_NO_FILL=1.
    /// </summary>
    public class PauseAndVideoTests
    {
        /// <summary>
        /// Every end-to-end test begins here, on the garage's Play button, and then adds its own
        /// commands.
        /// </summary>
        static readonly string[] kPlay = { "tap GarageButton", "tap PlayButton", "wait 2" };
        /// <summary>
        /// A wait follows each A press so that the three lane changes count one by one. The final
        /// 15 seconds leave time for the crash to reach the post-game screens that the tests then
        /// tap.
        /// </summary>
        static readonly string[] kFirstGameOver = kPlay.Concat(new[] { "key A", "wait 1", "key A", "wait 1", "key A", "wait 15" }).ToArray();
        /// <summary>The game-over screen's queued panels (the video reward, achievements), each tapped away.</summary>
        static readonly string[] kTapThrough = { "tap TapToContinue", "wait 3", "tap TapToContinue", "wait 3", "tap TapToContinue", "wait 3" };

        [Fact]
        public void PauseStopsTheRunAndResumeRestartAndHomeDoWhatTheySay()
        {
            // As the asserts read it, part 0 holds what came before the first screen dump and part
            // n begins with the nth dump. This script has five dumps, so parts 0 to 5 exist.
            string output = new HostRun().Start(Commands(kPlay, new[]
            {
                "tap PauseButton", "screen", "wait 5", "screen",
                "tap ResumeButton", "wait 5", "screen",
                "tap PauseButton", "key Escape", "wait 1", "screen",
                "tap PauseButton", "tap RestartButton", "wait 2",
                "tap PauseButton", "tap HomeButton", "wait 2", "screen",
            }));

            Assert.Contains("CustomEvent menu.pause", Part(output, 0));
            Assert.Contains("[screen] Menus/PauseMenu/ResumeButton/Caption: Resume", Part(output, 1));
            // No coin in five paused seconds; the first coins come once the run goes on.
            Assert.DoesNotContain("[sound] Coin", Part(output, 1));
            // The second dump comes after five paused seconds and still shows the pause menu with
            // 0 coins. The coin sound in this part comes only after Resume and its five-second
            // wait.
            Assert.Contains("[screen] HUD/InGame/Coins: 0", Part(output, 2));
            Assert.Contains("[screen] Menus/PauseMenu/ResumeButton", Part(output, 2));
            Assert.Contains("[sound] Coin", Part(output, 2));
            // The third dump follows Resume, so the pause menu is gone.
            Assert.DoesNotContain("[screen] Menus/PauseMenu", Part(output, 3));
            // The fourth dump follows Escape, which closed the pause menu just as Resume did.
            Assert.DoesNotContain("[screen] Menus/PauseMenu", Part(output, 4));
            // Restart from the pause menu starts a new game, and its start event carries num=1.
            Assert.Matches(@"game\.start \{.*num=1,", Part(output, 4));
            // Home from the pause menu leads to the car menu's Play label, not to the main menu
            // title.
            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", Part(output, 5));
            Assert.DoesNotContain("Canvas/MainMenu/Title", Part(output, 5));
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void AWatchedPostGameVideoPaysDynamiteOrTheRunsCoinsOnTopAndKeepsThem()
        {
            // Two games, each with a watched video. The first pays dynamite because a new player
            // holds none. By the second game the player has that one stick, so the offer becomes
            // the run's coins.
            HostRun run = new HostRun();
            string output = run.Start(Commands(kFirstGameOver, new[] { "tap WatchVideoButton", "wait 4", "screen" }, kTapThrough, new[]
            {
                "screen", "tap PlayAgainButton", "tap DeclineTestDriveButton", "wait 10", "key D", "wait 1", "key D", "wait 15",
                "tap WatchVideoButton", "wait 4", "screen",
            }, kTapThrough, new[] { "screen", "quit" }));
            // A second Start on the same HostRun reads what the quit before it saved.
            string next = run.Start("screen");

            Assert.Contains("[ui] VideoOffers/VideoOfferPanel/PromoTextPanel/PromoText1: Watch a video to get free dynamite!", Part(output, 0));
            Assert.Contains("[screen] HUD/DynamiteButton/Count: 1", Part(output, 1));
            Assert.DoesNotContain("VideoOffers/", Part(output, 1));
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Achievement/Title1: Reward", Part(output, 1));
            // This is the first game's CoinsEarned, read once its panels are tapped away. It feeds
            // the balance check at the end.
            long firstEarned = Number(Part(output, 2), @"\[screen\] .*/CoinsEarned: (\d+)");

            // Here c= in the second game's game.end is that run's coin count. The coin reward must
            // match it, and it must be above zero, because a run without coins gets no coin offer.
            long collected = Number(Part(output, 2), @"game\.end \{.*, c=(\d+),");
            Assert.True(collected > 0);
            Assert.Contains("CustomEvent reward.completed {location=postgame, type=coins}", Part(output, 2));
            // The reward panel in the next dump shows exactly the coins the run collected.
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Achievement/Coins: " + collected, Part(output, 3));
            long secondEarned = Number(Part(output, 4), @"\[screen\] .*/CoinsEarned: (\d+)");
            // The balance saved holds both games' coins as the game-over screens showed them, the reward included.
            Assert.Contains("[screen] Canvas/MainMenu/Coins: " + (1000 + firstEarned + secondEarned), next);
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void ADeclinedPostGameOfferGoesOnToGameOverAndHoldsTheTestDriveOfferBack()
        {
            // Declining the video leads straight to the game-over screen. PlayAgain then starts
            // the next game without the pre-game test-drive offer, because a denial holds every
            // offer back for the rest of that game.
            string output = new HostRun().Start(Commands(kFirstGameOver, new[] { "tap DeclineVideoButton", "wait 3", "screen", "tap PlayAgainButton", "wait 2" }));

            Assert.Contains("CustomEvent reward.offered {location=postgame, type=dynamite}", Part(output, 0));
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Content/Bottom/PlayAgainButton/Caption: Play", Part(output, 1));
            // After a decline, no dynamite is credited.
            Assert.DoesNotContain("DynamiteButton/Count", Part(output, 1));
            Assert.DoesNotContain("reward.shown", output);
            Assert.DoesNotContain("location=pregame", output);
            Assert.Matches(@"game\.start \{.*num=1,", Part(output, 1));
        }

        [Fact]
        public void APreGameVideoRecordsATestDriveOfALockedTestableCarAndLaunchesTheGame()
        {
            HostRun run = new HostRun();
            // The first video is watched only to get past the dynamite offer. After PlayAgain, the
            // screen dump shows the test-drive panel, and watching that video launches the game.
            string output = run.Start(Commands(kFirstGameOver, new[] { "tap WatchVideoButton", "wait 4" }, kTapThrough,
                new[] { "tap PlayAgainButton", "screen", "tap WatchTestDriveButton", "wait 2", "quit" }));

            // After the quit, SavedPref reads the PlayerPrefs value under vault.TestDrive, which
            // is the name of the car given for the drive.
            string car = SavedPref(run, "vault.TestDrive");
            Assert.Contains("[screen] VideoOffers/TestDriveOfferPanel/PromoTextPanel/PromoText1: Watch a video to test drive a new car!", Part(output, 1));
            Assert.Contains("CustomEvent reward.completed {location=pregame, type=car}", Part(output, 1));
            Assert.Matches(@"game\.start \{.*num=1,", Part(output, 1));
            // The car given must come from the testable list.
            Assert.Contains(car, PlayerCar.ksTestableCars);
            Assert.Equal("True", SavedPref(run, "vault.TestDriveAlert"));
            // A test drive unlocks nothing.
            var saved = Container();
            // Loading the save into a new container shows what is really owned, and the driven car
            // must still be locked.
            Assert.True(saved.LoadSave(run));
            Assert.False(saved.IsItemUnlocked(car));
        }

        [Fact]
        public void AnInterstitialIsCachedAtGameOverAndNoneIsShownOnTheWayBackToTheCarMenu()
        {
            // This script reaches game over, declines the video, backs out and opens the garage.
            // It leaves room for an interstitial to be shown on the way, and none is.
            string output = new HostRun().Start(Commands(kFirstGameOver, new[] { "tap DeclineVideoButton", "wait 3", "tap BackButton", "wait 2", "tap GarageButton" }));

            Assert.Contains("[ads] Interstitial requested for menu: loaded", output);
            // The one place that shows an interstitial is the classic MainMenu, which no scene holds.
            Assert.DoesNotContain("[ads] Interstitial shown", output);
        }

        [Fact]
        public void WithoutFillNoOfferIsMadeAndNothingIsCredited()
        {
            HostRun run = new HostRun();
            run.Environment["ADS_NO_FILL"] = "1";
            string output = run.Start(Commands(kFirstGameOver, new[] { "wait 3", "screen", "tap PlayAgainButton", "wait 2", "quit" }));

            Assert.Contains("[ads] RewardedVideo requested for rewardedVideo: no fill", output);
            // With no fill, no reward event of any kind is logged.
            Assert.DoesNotContain("reward.", output);
            // Without an offer, the game goes on to the game-over screen after the three-second
            // wait.
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/", Part(output, 1));
            Assert.DoesNotContain("DynamiteButton/Count", output);
            Assert.Matches(@"game\.start \{.*num=1,", output);
        }
    }

    /// <summary>
    /// The rules the offers, the locks and the ads rest on, in-process. PlayerData, PlayerPrefs and the ad network are
    /// shared by the tests here, so each starts from a game in which nothing holds an offer back (NextGame) and drops
    /// what it unlocked by loading the player data again.
    /// </summary>
    [Collection("Engine")]
    public class PauseAndVideoRulesTests
    {
        /// <summary>A new game after one in which every offer was shown and turned down.</summary>
        static PlayerData NextGame()
        {
            // Marking each offer shown, then denied, and then counting one more game leaves the
            // new game free of the last game's flags. The next test shows that offers come back
            // once GamesPlayed grows.
            RewardConstants.PostGameRewardOfferShown();
            RewardConstants.PreGameRewardOfferShown();
            RewardConstants.MenuRewardOfferShown();
            RewardConstants.RewardVideoDenied();
            PlayerData.Instance.GamesPlayed.AddAmount(1);
            return PlayerData.Instance;
        }

        /// <summary>
        /// This wraps the out parameters in a tuple, so one Assert.Equal can check the offer, its
        /// type and its amount together.
        /// </summary>
        static (bool offered, RewardConstants.RewardType type, int amount) PostGame(int coinsCollected)
        {
            RewardConstants.RewardType type;
            int amount;
            bool offered = RewardConstants.CheckForPostGameRewardOffer(coinsCollected, out type, out amount);
            return (offered, type, amount);
        }

        [Fact]
        public void ThePostGameOfferPaysDynamiteWhenNoneIsLeftElseTheRunsCoinsAndNothingForARunWithout()
        {
            PlayerData data = NextGame();
            // Using up the whole stack brings Dynamite.Count to zero, and that is the case that
            // picks the dynamite reward.
            data.Dynamite.UseItem(data.Dynamite.Count);

            // With no sticks, the offer is one stick even for a run with 0 coins. Once a free
            // stick is held, a 25-coin run is offered 25 coins, and a 0-coin run gets no offer.
            Assert.Equal((true, RewardConstants.RewardType.Dynamite, 1), PostGame(0));
            data.Dynamite.PurchaseItem(1, null, 0);
            Assert.Equal((true, RewardConstants.RewardType.Coins, 25), PostGame(25));
            Assert.False(PostGame(0).offered);
        }

        [Fact]
        public void EachOfferComesOncePerGameAndADenialHoldsEveryOfferBackForTheRestOfTheGame()
        {
            PlayerData data = NextGame();
            // In a new game all three offers are open. Marking one as shown closes only that one.
            Assert.True(PostGame(10).offered && RewardConstants.CheckForPreGameRewardOffer() && RewardConstants.CheckForMenuRewardOffer());

            RewardConstants.PostGameRewardOfferShown();
            Assert.False(PostGame(10).offered);
            Assert.True(RewardConstants.CheckForPreGameRewardOffer());
            RewardConstants.PreGameRewardOfferShown();
            RewardConstants.MenuRewardOfferShown();
            Assert.False(RewardConstants.CheckForPreGameRewardOffer() || RewardConstants.CheckForMenuRewardOffer());

            // One more game reopens everything. A denial then closes all three until the next
            // game.
            data.GamesPlayed.AddAmount(1);
            Assert.True(PostGame(10).offered && RewardConstants.CheckForPreGameRewardOffer() && RewardConstants.CheckForMenuRewardOffer());
            RewardConstants.RewardVideoDenied();
            Assert.False(PostGame(10).offered || RewardConstants.CheckForPreGameRewardOffer() || RewardConstants.CheckForMenuRewardOffer());
            data.GamesPlayed.AddAmount(1);
            Assert.True(PostGame(10).offered);
        }

        [Fact]
        public void ATestDriveIsOfferedWhileATestableCarIsLocked()
        {
            // Boot returns the loaded PlayerData. Calling it again at the end reloads the data and
            // drops the unlocks made here.
            PlayerData data = Boot();
            NextGame();
            string last = PlayerCar.ksTestableCars.Last();
            // Every testable car but the last is unlocked at a price of 0, so one locked car is
            // left.
            foreach (string car in PlayerCar.ksTestableCars.Where(car => car != last))
                data.UnlockItemWithCoins(car, 0);
            Assert.True(RewardConstants.CheckForPreGameRewardOffer() && RewardConstants.CheckForMenuRewardOffer());

            // With every testable car owned, the pre-game and menu offers stop. The post-game
            // offer does not depend on cars.
            data.UnlockItemWithCoins(last, 0);
            Assert.False(RewardConstants.CheckForPreGameRewardOffer() || RewardConstants.CheckForMenuRewardOffer());
            Assert.True(PostGame(10).offered);
            Boot();
        }

        /// <summary>
        /// Each time-lock test calls this first, so that its locks have a manager that
        /// EngineHost.Run advances.
        /// </summary>
        static void EnsureTimeManager()
        {
            // A second TimeManager removes itself, so this leaves exactly one.
            new GameObject("TimeManager", typeof(TimeManager));
        }

        [Fact]
        public void ALockWithATimeoutOrAFailingAliveCheckReleasesTimeByItself()
        {
            EnsureTimeManager();
            // A lock with a timeout of 1 second still holds after 0.5 s. It has let go after a
            // further 0.6 s, which is 1.1 s in all, and timeScale is back to 1.
            TimeManager.Lock timed = TimeManager.CreateLock();
            timed.timeout = 1f;
            timed.LockTime();
            Assert.Equal(0f, Time.timeScale);
            EngineHost.Run(0.5f);
            Assert.True(timed.IsLocked);
            EngineHost.Run(0.6f);
            Assert.False(timed.IsLocked);
            Assert.Equal(1f, Time.timeScale);

            // This lock has no timeout. It holds for 2 s while the delegate returns true, and is
            // let go within 1.1 s once the delegate returns false.
            TimeManager.Lock watched = TimeManager.LockTime();
            bool alive = true;
            watched.aliveCheckDelegate = () => alive;
            EngineHost.Run(2f);
            Assert.True(watched.IsLocked);
            alive = false;
            EngineHost.Run(1.1f);
            Assert.False(TimeManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AnExtraUnlockLeavesTheOtherLocksHoldingTime()
        {
            EnsureTimeManager();
            // Four holders take time here: held, other, the lock named "extra" and the TimeLock
            // component.
            TimeManager.Lock held = TimeManager.LockTime();
            TimeManager.Lock other = TimeManager.LockTime();
            TimeManager.LockTime("extra");
            TimeLock component = new GameObject("Lock", typeof(TimeLock)).GetComponent<TimeLock>();
            component.Lock();

            // An unlock is true only the first time, and a second unlock of the same lock leaves
            // the others alone.
            Assert.True(other.Unlock());
            Assert.False(other.Unlock());
            Assert.True(TimeManager.UnlockTime("extra"));
            Assert.False(TimeManager.UnlockTime("extra"));
            component.Unlock();
            component.Unlock();
            // Only held still holds time, so time stays paused until it lets go.
            Assert.True(TimeManager.IsPaused);
            Assert.Equal(0f, Time.timeScale);

            held.Unlock();
            Assert.False(TimeManager.IsPaused);
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void AnInterstitialShowsOnlyWhereAllowedNotRightAfterADenialAndNeverToAPayingPlayer()
        {
            PlayerData data = Boot();
            GameScene.CacheInterstitial();
            // While MayShowInterstitial is false, ShowInterstitial leaves the cached ad unused and
            // ready.
            GameScene.MayShowInterstitial = false;
            GameScene.ShowInterstitial();
            Assert.True(AdNetwork.IsReady(AdFormat.Interstitial));

            GameScene.MayShowInterstitial = true;
            // DenyNextAd skips one show. The next call shows the ad and uses up the cache.
            AdsManager.DenyNextAd();
            GameScene.ShowInterstitial();
            Assert.True(AdNetwork.IsReady(AdFormat.Interstitial));
            GameScene.ShowInterstitial();
            Assert.False(AdNetwork.IsReady(AdFormat.Interstitial));

            // Coins spent and a video's dynamite do not make a paying player; a store purchase (Entitlement) does.
            data.Coins.CreditAmount(10);
            // The fresh name makes the paint a new item, so the full 10 coins are really spent.
            data.UnlockItemWithCoins("paint" + Guid.NewGuid().ToString("N"), 10);
            data.Dynamite.PurchaseItem(1, null, 0);
            GameScene.CacheInterstitial();
            GameScene.ShowInterstitial();
            // The ad was shown, and the cache used up, so spending coins and a free stick do not
            // make a paying player.
            Assert.False(AdNetwork.IsReady(AdFormat.Interstitial));

            GameObject store = new GameObject("Store", typeof(StoreItem), typeof(Entitlement));
            store.GetComponent<Entitlement>().keyName = GameGlobals.coinDoublerItemId;
            // A store item's Consume sets the paying state for the coin-doubler entitlement.
            store.SendMessage("Consume", "receipt");
            Assert.False(GameScene.MayShowInterstitial);     // StoreItem.Consume: no ad right after a purchase
            GameScene.MayShowInterstitial = true;
            GameScene.CacheInterstitial();
            GameScene.ShowInterstitial();
            Assert.True(data.PayingUser);
            // After a purchase the cached ad stays unused, because ads are not shown to a paying
            // player.
            Assert.True(AdNetwork.IsReady(AdFormat.Interstitial));

            // This puts the shared flags back, removes the store object and reloads the player
            // data for later tests.
            GameScene.MayShowInterstitial = false;
            UnityEngine.Object.Destroy(store);
            Boot();
        }
    }
}
