using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 8's jobs, each from the start command with typed input. The ad network reports no fill here, so no video
    /// offer comes between a run's end and the game-over screen. A new player has 1000 coins; the Boost power-up is
    /// bought in the car menu, and a boost used up without crashing earns "BoostPro" (500 coins). The first run is the
    /// tutorial: a lane to the left and back ends it; three lanes to the left run into the centre barrier. The
    /// achievements list is MainMenu's, in the start with no menu scene (NO_MENU_SCENE=1).
    /// </summary>
    public class AchievementTests
    {
        static readonly string[] kBuyBoost = { "tap GarageButton", "tap PowerUpTab", "tap Boost", "tap PowerUpUnlockButton" };

        /// <summary>A first run: out of the tutorial, then a boost; the run goes on until the car crashes and rests.</summary>
        static readonly string[] kBoostRun = { "tap PlayButton", "wait 3", "key A", "wait 2", "key D", "wait 3", "tap ActionButton", "wait 60" };

        /// <summary>A first run that ends at the centre barrier, with only the player's own car damaged.</summary>
        static readonly string[] kBarrierRun = { "tap GarageButton", "tap PlayButton", "wait 2", "key A", "wait 1", "key A", "wait 1", "key A", "wait 15" };
        static readonly string[] kClassicBarrierRun = { "wait 1", "key Return", "wait 4", "key A", "wait 1", "key A", "wait 1", "key A", "wait 15" };

        /// <summary>Taps through the queued achievements of the game-over screen, then shows it.</summary>
        static readonly string[] kContinue = Enumerable.Repeat(new[] { "tap TapToContinue", "wait 2" }, 6).SelectMany(c => c).Append("screen").ToArray();

        const string kToast = "[screen] Notification/Toast/Text: Achievement unlocked";

        static HostRun NewPlayer()
        {
            HostRun run = new HostRun();
            run.Environment["ADS_NO_FILL"] = "1";
            return run;
        }

        /// <summary>A new player of the start where MainMenu is the menu (its achievements list is there).</summary>
        static HostRun ClassicPlayer()
        {
            HostRun run = NewPlayer();
            run.Environment["NO_MENU_SCENE"] = "1";
            return run;
        }

        static string[] Unlocked(string output)
        {
            return Regex.Matches(output, @"Analytics\.CustomEvent achievement\.unlocked \{id=(\w+)\}").Select(m => m.Groups[1].Value).ToArray();
        }

        static long Saved(HostRun run, string key)
        {
            return long.Parse(SavedPref(run, key));
        }

        /// <summary>The lines of one list row of the achievements screen: from the row's title to its last label.</summary>
        static string Row(string screen, string title)
        {
            int start = screen.IndexOf("/Title1: " + title + "\n", StringComparison.Ordinal);
            Assert.True(start >= 0, "no row " + title);
            int end = screen.IndexOf("/Title1: ", start + 1, StringComparison.Ordinal);
            return end < 0 ? screen.Substring(start) : screen.Substring(start, end - start);
        }

        // ---- the jobs ----

        [Fact]
        public void AnAchievementEarnedInARunIsUnlockedOnceItsCoinsShownCreditedAndReported()
        {
            HostRun run = NewPlayer();
            string output = run.Start(Commands(kBuyBoost, new[] { "screen" }, kBoostRun, new[] { "screen" }, kContinue, new[] { "tap BackButton", "wait 2", "screen" }));
            string next = run.Start("tap GarageButton", "tap PlayButton", "wait 3", "key A", "wait 2", "tap ActionButton", "wait 60");

            string[] unlocked = Unlocked(output);
            Assert.Equal(1, unlocked.Count(id => id == "BoostPro"));
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Achievement/Title1: Boost Pro", Part(output, 2));
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Achievement/Coins: 500", Part(output, 2));
            Assert.Contains("[social] ReportProgress YOUR_ACHIEVEMENT_ID_BOOSTPRO 100", output);
            // The coins collected and every reward queued this run are counted up on the screen and credited.
            long earned = Number(output, @"game\.end \{[^}]*\bc=(\d+)") + unlocked.Sum(AchievementManager.GiveCoins);
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Content/CoinsEarned: " + earned, Part(output, 3));
            long before = Number(Part(output, 1), @"\[screen\] Canvas/CarMenu/Coins: (\d+)");
            Assert.Contains("[screen] Canvas/MainMenu/Coins: " + (before + earned), Part(output, 4));

            // The next start reports the saved unlock once signed in; a boost used up again earns nothing.
            int signedIn = next.IndexOf("[social] signed in", StringComparison.Ordinal);
            int reported = next.IndexOf("[social] ReportProgress YOUR_ACHIEVEMENT_ID_BOOSTPRO 100", StringComparison.Ordinal);
            Assert.InRange(reported, signedIn + 1, next.IndexOf("game.start", StringComparison.Ordinal));
            Assert.Contains("[sound] BoostCoins", next);
            Assert.DoesNotContain("BoostPro", Unlocked(next));
        }

        [Fact]
        public void ProgressIsStoredAsAPercentShownOnTheScreenAndAFullOneUnlocks()
        {
            // 100 short of the first Vandal tier (10 million in total): the barrier run's own damage completes it.
            HostRun run = ClassicPlayer().WithPrefs(new Dictionary<string, string>
            {
                [GameGlobals.playerDataPrefsKey] = Save(data => new PlayerStatistic(data, "TotalCrashValue", 0).AddAmount(AchievementConstants.Vandal1 - 100)),
            });
            string output = run.Start(Commands(kClassicBarrierRun, new[] { "screen" }, kContinue, new[] { "tap MeButton", "screen" }));

            Assert.Equal(new[] { "Vandal1" }, Unlocked(output));
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Achievement/Title1: Vandal I", Part(output, 1));
            Assert.Contains("[social] ReportProgress YOUR_ACHIEVEMENT_ID_VANDAL1 100", output);
            long total = Number(output, @"GameInfoPanel/DamageTotal: \$ ([\d,]+)");
            Assert.True(total >= AchievementConstants.Vandal1);
            long[] tiers = { AchievementConstants.Vandal2, AchievementConstants.Vandal3, AchievementConstants.Vandal4, AchievementConstants.Vandal5 };
            for (int i = 0; i < tiers.Length; i++)
                Assert.Equal((long)((float)total / tiers[i] * 100f), Saved(run, "vault.AchProgress.Vandal" + (i + 2)));
            string vandal2 = Row(Part(output, 3), "Vandal II");
            Assert.Contains("/State: Locked", vandal2);
            Assert.Contains("/Progress: " + Saved(run, "vault.AchProgress.Vandal2") + " %", vandal2);
        }

        [Fact]
        public void TheAchievementsScreenListsEarnedLockedAndHiddenOnesWithTheNextTier()
        {
            HostRun run = ClassicPlayer().WithPrefs(new Dictionary<string, string>
            {
                [GameGlobals.playerDataPrefsKey] = Save(data =>
                {
                    var unlocks = new PlayerUnion(data, "AchUnlocks");
                    foreach (string id in new[] { "SmashUp1", "SmashUp2", "Zero", "Military1", "Military2", "Military3" })
                        unlocks.AddEntry(id);
                }),
                ["vault.AchProgress.Vandal1"] = "37",
            });
            string output = run.Start("wait 1", "tap AchievementsButton", "screen", "tap AchievementsBackButton", "screen", "tap AchievementsButton", "key Escape", "wait 0.5", "screen");

            string screen = Part(output, 1);
            Assert.Contains("/AchievementEarned(Clone)/State: Earned", Row(screen, "Smash Up II"));
            Assert.Contains("/AchievementEarned(Clone)/State: Earned", Row(screen, "Zero"));
            Assert.DoesNotContain("Title1: Smash Up I\n", screen);              // a lower tier gives way to the higher
            string next = Row(screen, "Smash Up III");
            Assert.Contains("/State: Locked", next);
            Assert.Contains("/Coins: 2500", next);
            Assert.DoesNotContain("Title1: Smash Up IV", screen);
            Assert.Contains("/Progress: 37 %", Row(screen, "Vandal I"));
            Assert.Contains("/Coins: 1000", Row(screen, "Hot Pursuit"));
            Assert.DoesNotContain("Title1: Vandal II", screen);
            Assert.Contains("Title1: Hidden achievement", screen);
            // A hidden family earned to its last tier leaves no hidden row; the Tank's other hidden one stays.
            Assert.Contains("/AchievementEarned(Clone)/State: Earned", Row(screen, "Military III"));
            Assert.Single(Regex.Matches(screen, "Unlock the Tank to find this hidden achievement"));
            Assert.Contains("Analytics.CustomEvent menu.achievements", output);
            // Open, the list locks time, so MainMenu hides its buttons; its back button and the back key close it.
            Assert.DoesNotContain("MainGroup/", screen);
            Assert.Contains("[screen] MenuCanvas/MainGroup/AchievementsButton/Label: Achievements", Part(output, 2));
            Assert.Contains("[screen] MenuCanvas/MainGroup/AchievementsButton/Label: Achievements", Part(output, 3));
            Assert.DoesNotContain("Achievements/Title", Part(output, 3));
        }

        [Fact]
        public void TheBestCrashIsReportedAtGameOverOnceSignedInAndTheLeaderboardButtonShowsTheBoard()
        {
            string output = NewPlayer().Start(Commands(kBarrierRun, new[] { "screen", "tap BackButton", "wait 2", "tap LeaderboardButton" }));

            long damage = Number(output, @"GameInfoPanel/DamageCaused: \$ ([\d,]+)");
            Assert.True(output.IndexOf("[social] signed in", StringComparison.Ordinal) < output.IndexOf("game.start", StringComparison.Ordinal));
            Assert.Contains("[social] ReportScore LEADERBOARD_MOST_DAMAGE_ID " + damage + " (best " + damage + ")", output);
            Assert.Contains("[social] leaderboards: LEADERBOARD_MOST_DAMAGE_ID " + damage, output);
        }

        [Fact]
        public void AnalyticsEventsAreSentWithTheirArgumentsAndAUniqueEventOncePerId()
        {
            HostRun run = NewPlayer();
            string output = run.Start(Commands(new[] { "tap GarageButton", "tap PowerUpTab", "tap Magnet", "tap Boost", "tap Magnet", "tap Boost", "tap PowerUpUnlockButton" },
                kBoostRun, kContinue));
            string next = run.Start("tap GarageButton", "tap PowerUpTab", "tap Magnet");

            Assert.Single(Regex.Matches(output, @"Analytics\.CustomEvent item\.viewed \{id=powerups\.Magnet\}"));
            Assert.Single(Regex.Matches(output, @"Analytics\.CustomEvent item\.viewed \{id=powerups\.Boost\}"));
            Assert.DoesNotContain("item.viewed", next);
            Assert.Equal(1, Saved(run, "analytics.item.viewed:powerups.Magnet"));
            Assert.Contains("Analytics.CustomEvent item.unlocked {id=powerups.Boost}", output);
            Assert.Matches(@"Analytics\.CustomEvent game\.start \{car=\w+, car\.color=\w+, car\.wheels=\w+, car\.powerup=Boost, num=0, level=default\}", output);
            Assert.Contains("Analytics.CustomEvent player.steered", output);
            Assert.Contains("Analytics.CustomEvent achievement.unlocked {id=BoostPro}", output);
            Assert.Matches(@"Analytics\.CustomEvent game\.end \{car=\w+, num=0, c=\d+, nc=\d+, d=\d+, t=\d+, tc=\d+, level=default, success=True\}", output);
            Assert.Contains("Analytics.CustomEvent menu.gameover", output);
        }

        [Fact]
        public void AnUnlockQueuesAToastThatShowsWithItsChimeAndHides()
        {
            string[] watch = Enumerable.Repeat(new[] { "wait 0.5", "screen" }, 24).SelectMany(c => c).ToArray();
            string output = NewPlayer().Start(Commands(kBuyBoost, kBoostRun.Take(7).ToArray(), watch));

            string[] parts = output.Split("> screen\n");
            int chime = Array.FindIndex(parts, p => p.Contains("[sound] Chime"));
            Assert.True(chime >= 0, "no chime");
            Assert.Contains(kToast, parts[chime + 1]);
            Assert.Contains(parts.Skip(chime + 2), p => !p.Contains(kToast));
        }

        /// <summary>
        /// A count reached in the second run of one program: the achievement manager lives on across the game scene's
        /// loads and watches each run's car (a boost into the traffic piles up more than ten crashed cars here).
        /// </summary>
        [Fact]
        public void ACountReachedInALaterRunOfTheProgramUnlocks()
        {
            string output = NewPlayer().Start(Commands(kBuyBoost, kBarrierRun.Skip(1).ToArray(),
                new[] { "tap PlayAgainButton", "wait 3", "key A", "wait 2", "tap ActionButton", "wait 60" }));

            string second = output.Split("> tap PlayAgainButton\n")[1];
            Assert.True(Number(second, @"game\.end \{[^}]*\bnc=(\d+)") >= AchievementConstants.SmashUp1);
            Assert.Contains("SmashUp1", Unlocked(second));
        }
    }

    /// <summary>
    /// The rules the achievements rest on, in-process: AchievementManager's coin queue, tiers and hidden list on a fresh
    /// PlayerData, the toast's hold on game over, and the unlocked badge's end. AchievementManager keeps this round's unlocks and the
    /// revealed hidden names in statics for the whole process, so each test clears the round and uses families of
    /// its own.
    /// </summary>
    [Collection("Engine")]
    public class AchievementRulesTests
    {
        /// <summary>A new player's data (nothing saved yet) and the achievement manager with no
        /// unlocks this round.</summary>
        static AchievementManager Fresh()
        {
            PlayerPrefs.SetString(GameGlobals.playerDataPrefsKey, "");
            Boot();
            AchievementManager manager = AchievementManager.Instance;
            manager.EmptyAchList();
            return manager;
        }

        [Fact]
        public void AnUnlockQueuesItsCoinRewardOnceAndASavedOneQueuesNoneInALaterRound()
        {
            AchievementManager manager = Fresh();
            AchievementManager.UnlockAchievement("HotPursuit");
            AchievementManager.UnlockAchievement("HotPursuit");
            Assert.Equal(AchievementManager.GiveCoins("HotPursuit"), manager.CoinsQueued);
            Assert.True(manager.CoinsQueued > 0);
            Assert.Contains("HotPursuit", PlayerData.Instance.AchUnlocks.Entries);
            manager.EmptyAchList();
            AchievementManager.UnlockAchievement("HotPursuit");                // saved: no reward in a later round
            Assert.Equal(0, manager.CoinsQueued);
        }

        [Fact]
        public void TiersAreNamedInRomanNumeralsAndRevealedOneAtATime()
        {
            foreach (var (id, name, title) in new[] { ("Vandal3", "Vandal", "Vandal III"), ("CrashMaster5", "CrashMaster", "Crash Master V"),
                ("JollyJumper4", "JollyJumper", "Jolly Jumper IV"), ("SmashUp1", "SmashUp", "Smash Up I"), ("BoostPro", "BoostPro", "Boost Pro") })
            {
                AchievementManager.GetTitle(id, out string gotName, out string gotTitle);
                Assert.Equal((name, title), (gotName, gotTitle));
            }

            AchievementManager manager = Fresh();
            AchievementManager.UnlockAchievement("SmashUp1");
            List<string> shown = AchievementManager.GetNonHiddenAchievements();
            Assert.Contains("SmashUp2", shown);
            Assert.DoesNotContain("SmashUp3", shown);
            // One tier of a family a round: the next one waits for the round's end.
            AchievementManager.UnlockAchievement("SmashUp2");
            Assert.DoesNotContain("SmashUp2", PlayerData.Instance.AchUnlocks.Entries);
            Assert.Equal(500, manager.CoinsQueued);
            manager.EmptyAchList();
            AchievementManager.UnlockAchievement("SmashUp2");
            Assert.Contains("SmashUp2", PlayerData.Instance.AchUnlocks.Entries);
            Assert.Contains("SmashUp3", AchievementManager.GetNonHiddenAchievements());
        }

        [Fact]
        public void HiddenAchievementsAreListedOncePerFamilyUntilEarned()
        {
            Fresh();
            List<string> hidden = AchievementManager.GetHiddenAchievements();
            Assert.Equal(hidden.Distinct(), hidden);
            Assert.Contains("CrashMaster", hidden);
            Assert.Contains("Zero", hidden);
            Assert.Equal(hidden.Count, AchievementManager.GetNumHidden());
            List<string> shown = AchievementManager.GetNonHiddenAchievements();
            Assert.Contains("CrashMaster1", shown);
            Assert.DoesNotContain("CrashMaster2", shown);
            Assert.DoesNotContain("Zero", shown);

            AchievementManager.UnlockAchievement("Zero");
            Assert.Contains("Zero", AchievementManager.GetNonHiddenAchievements());
            Assert.DoesNotContain("Zero", AchievementManager.GetHiddenAchievements());
            Assert.Equal(hidden.Count - 1, AchievementManager.GetNumHidden());
        }

        /// <summary>PlayerCar ends a run only while no toast is queued or showing (NotificationQueuedOrShowing); the toast
        /// itself, its chime and its hiding are AnUnlockQueuesAToastThatShowsWithItsChimeAndHides'.</summary>
        [Fact]
        public void AToastIsQueuedOrShowingForItsTimeWhileGameOverWaits()
        {
            GameObject root = new GameObject("Notification");
            root.SetActive(false);
            GameObject toast = new GameObject("Toast", typeof(CanvasRenderer));
            toast.transform.SetParent(root.transform, false);
            AudioSource chime = root.AddComponent<AudioSource>();
            chime.playOnAwake = false;
            chime.clip = AudioClip.Create("Chime", 44100, 1, 44100, false);
            NotificationPanel panel = root.AddComponent<NotificationPanel>();
            panel.panel = toast.GetComponent<CanvasRenderer>();
            panel.chime = chime;
            try
            {
                Time.timeScale = 1f;
                root.SetActive(true);
                EngineHost.Frame();
                Assert.False(NotificationPanel.NotificationQueuedOrShowing);

                panel.QueueAchievementNotification();
                Assert.True(NotificationPanel.NotificationQueuedOrShowing);
                EngineHost.Frame();
                EngineHost.Run(2.4f);                                          // shown 2 s, flipping in and out 0.25 s each
                Assert.True(NotificationPanel.NotificationQueuedOrShowing);
                EngineHost.Run(0.2f);
                Assert.False(NotificationPanel.NotificationQueuedOrShowing);
            }
            finally
            {
                UnityEngine.Object.Destroy(root);
                EngineHost.Frame();
            }
        }

        [Fact]
        public void TheUnlockedBadgeHidesAtItsAnimationsEndAndResumesOnlyTheCallersStillRegistered()
        {
            AchievementUnlockedBadge badge = new GameObject("Badge", typeof(AchievementUnlockedBadge)).GetComponent<AchievementUnlockedBadge>();
            int resumed = 0;
            AchievementUnlockedBadge.OnFinished resume = () => resumed++;
            try
            {
                badge.SetCallback(resume);
                badge.AchievementAnimFinished();
                badge.RemoveCallback(resume);
                badge.gameObject.SetActive(true);
                badge.AchievementAnimFinished();
                Assert.Equal(1, resumed);
                Assert.False(badge.gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(badge.gameObject);
                EngineHost.Frame();
            }
        }
    }
}
