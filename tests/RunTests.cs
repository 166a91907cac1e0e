using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// Issue 3's jobs, each from the start command with typed input, then the rules the run rests on. The first run
    /// of a new player is the tutorial: the car starts in lane 3 (the right-hand lane), the right-hand lanes get no
    /// traffic and the three first coins lie in lane 3. Lane 0 is the centre strip (a barrier where the road is
    /// closed); a change past lane 3 leaves the road.
    /// </summary>
    public class RunTests
    {
        const long kStartCoins = 1000;

        static readonly string[] kPlay = { "tap GarageButton", "tap PlayButton", "wait 2" };

        /// <summary>A first run: two lanes to the left end the tutorial, the third runs into the centre barrier.</summary>
        static readonly string[] kTutorialToGameOver = kPlay.Concat(new[] { "key A", "wait 1", "key A", "wait 1", "key A", "wait 15" }).ToArray();

        static readonly string[] kNormalRunToGameOver = { "tap PlayAgainButton", "wait 2", "key A", "wait 1", "key A", "wait 15" };

        const string kHint = "HUD/Tooltip/SwitchLaneArrow/Hint:";
        const string kCrashed = "Analytics.CustomEvent player.crashed";

        /// <summary>A start with no ad fill, so the video offers after a game and before the next (issue 6) stay away.</summary>
        static HostRun NewRun()
        {
            HostRun run = new HostRun();
            run.Environment["ADS_NO_FILL"] = "1";
            return run;
        }

        /// <summary>The player data the program saved (read with the game's own container).</summary>
        static (long coins, long played, long time, double bestCrash) Saved(HostRun run)
        {
            var data = Container();
            var coins = new PlayerBalance(data, "Coins", kStartCoins);
            var played = new PlayerStatistic(data, "GamesPlayed", 0);
            var time = new PlayerStatistic(data, "GameTime", 0);
            var best = new PlayerValue(data, "BestCrash");
            data.LoadSave(run);
            return (coins.TotalValue, played.TotalValue, time.TotalValue, best.Value);
        }

        // ---- the jobs ----

        [Fact]
        public void PlayStartsARunWithTheSelectedCarThatDrivesOnAlongTheRoad()
        {
            string output = NewRun().Start(new[] { "tap GarageButton", "tap blue", "tap PlayButton", "wait 3", "screen", "wait 60", "screen" });

            Assert.Matches(@"game\.start \{car=\w+, car\.color=blue, car\.wheels=Standard, num=0", output);
            Assert.Contains("OnGameStart triggered", output);
            Assert.Contains("[screen] HUD/InGame/Coins: 0", Part(output, 1));
            // A minute of driving is over 2 km; the road laid at the start is a few hundred metres.
            Assert.Contains("[screen] HUD/InGame/", Part(output, 2));
            Assert.DoesNotContain(kCrashed, output);
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void KeysArrowsAndSwipesChangeOneLaneAtATime()
        {
            string output = NewRun().Start(kPlay.Concat(new[]
            {
                "swipe left", "wait 1", "screen",          // lane 2
                "swipe right", "wait 1", "screen",         // lane 3: back from lane 2 ends the tutorial
                "key LeftArrow", "wait 1", "key A", "wait 1", "key D", "wait 1", "key RightArrow", "wait 1", "screen",
                "key RightArrow", "wait 1",                // lane 4: off the road
            }).ToArray());

            Assert.Contains(kHint, Part(output, 1));
            Assert.DoesNotContain(kHint, Part(output, 2));
            Assert.DoesNotContain(kCrashed, Part(output, 0) + Part(output, 1) + Part(output, 2));
            Assert.Contains(kCrashed, Part(output, 3));
        }

        [Fact]
        public void TrafficInThePlayersLaneIsRunIntoCrashedAndCountedOnce()
        {
            HostRun run = NewRun();
            run.Start(kTutorialToGameOver);

            string output = run.Start(kPlay.Concat(new[] { "wait 60", "screen" }).ToArray());

            // The car ahead in the lane is crashed when the player's front reaches it, then the contacts go on.
            Assert.Matches(@"\[ui\] SpawnPools/Vehicles/\w+\(Clone\)/.*DamageIndicator: [\d,]+ \$", output);
            Assert.Single(Regex.Matches(Part(output, 1), @"HitListItem\(Clone\)/Count: "));
            Assert.Contains("[screen] HUD/HitList/Row0/HitListItem(Clone)/Count: 1", Part(output, 1));
            Assert.Matches(@"game\.end \{.*nc=1,", output);
        }

        [Fact]
        public void CoinsDrivenThroughAreCollectedAndCounted()
        {
            // The tutorial's first three coins lie in the car's lane, the next ones in lane 2.
            string output = NewRun().Start(kPlay.Concat(new[] { "wait 60", "screen" }).ToArray());

            Assert.Equal(3, Regex.Matches(output, @"\[sound\] Coin").Count);
            Assert.Contains("[screen] HUD/InGame/Coins: 3", Part(output, 1));
        }

        [Fact]
        public void ACrashEndsTheRunOnceTheCarRestsAndTheGameOverScreenCreditsTheCoins()
        {
            HostRun run = NewRun();
            string output = run.Start(kTutorialToGameOver.Concat(new[] { "screen", "quit" }).ToArray());
            string next = run.Start("screen");

            long damage = Number(output, @"game\.end \{.*, d=(\d+),");
            long coins = Number(output, @"\[screen\] HUD/InGame/Coins: (\d+)");
            Assert.True(damage > 0);
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Content/GameInfoPanel/DamageCaused: $ " + damage.ToString("#,0"), output);
            Assert.Contains("[screen] GameOverMenu/GameOverCanvas/Content/CoinsEarned: " + coins, output);
            Assert.Contains("[screen] Canvas/MainMenu/Coins: " + (kStartCoins + coins), next);
            var saved = Saved(run);
            Assert.Equal((kStartCoins + coins, 1L, damage), (saved.coins, saved.played, (long)saved.bestCrash));
            Assert.True(saved.time > 0);
        }

        [Fact]
        public void FromGameOverPlayAgainStartsANewRunAndBackReturnsToTheMenuWithTheNewBalance()
        {
            string output = NewRun().Start(kTutorialToGameOver.Concat(new[] { "screen" }).Concat(kNormalRunToGameOver)
                .Concat(new[] { "screen", "tap BackButton", "wait 2", "screen", "tap GarageButton", "screen" }).ToArray());

            long coins = Number(Part(output, 1), @"\[screen\] .*CoinsEarned: (\d+)") + Number(Part(output, 2), @"\[screen\] .*CoinsEarned: (\d+)");
            Assert.Matches(@"game\.start \{.*num=1,", Part(output, 1));
            Assert.Contains("[screen] Canvas/MainMenu/Coins: " + (kStartCoins + coins), Part(output, 3));
            Assert.Contains("[screen] Canvas/CarMenu/Coins: " + (kStartCoins + coins), Part(output, 4));
            Assert.DoesNotContain("DamageIndicator", Part(output, 3));
        }

        [Fact]
        public void TheFirstRunIsTheTutorialAndTheNextIsNot()
        {
            HostRun run = NewRun();
            string first = run.Start(kPlay.Concat(new[] { "screen", "wait 60", "screen" }).Concat(kTutorialToGameOver.Skip(kPlay.Length)).ToArray());
            long gameTime = Saved(run).time;
            string next = run.Start(kPlay.Concat(new[] { "screen", "wait 60" }).ToArray());

            Assert.Contains(kHint, Part(first, 1));
            Assert.DoesNotContain(kCrashed, Part(first, 1));  // no traffic in the right-hand lanes
            Assert.True(gameTime > 0);
            Assert.DoesNotContain(kHint, Part(next, 1));
            Assert.Contains(kCrashed, Part(next, 1));         // traffic in the start lane
        }

        // ---- the rules ----

        /// <summary>Past lane 3 after the tutorial the car leaves the road: KeysArrowsAndSwipesChangeOneLaneAtATime's last step.</summary>
        [Fact]
        public void TheLanesEndAtTheRoadsEdgeInTheTutorial()
        {
            string tutorial = NewRun().Start(kPlay.Concat(new[] { "key D", "wait 30", "screen" }).ToArray());

            Assert.DoesNotContain(kCrashed, tutorial);
            Assert.Contains("[screen] HUD/InGame/Coins: 3", tutorial);  // still in lane 3
        }

        [Fact]
        public void PressesDuringALaneChangeAddOneMoreLaneAtMost()
        {
            string output = NewRun().Start(kPlay.Concat(new[] { "key A", "key A", "key A", "wait 3", "screen" }).ToArray());

            // Three lanes to the left would reach the barrier; two end the tutorial in lane 1.
            Assert.DoesNotContain(kCrashed, output);
            Assert.DoesNotContain(kHint, Part(output, 1));
        }

        /// <summary>The first game over's coins credited and its best crash saved are
        /// ACrashEndsTheRunOnceTheCarRestsAndTheGameOverScreenCreditsTheCoins'.</summary>
        [Fact]
        public void OnlyAHigherDamageReplacesTheBestCrash()
        {
            HostRun run = NewRun();
            // Back to lane 3 ends the tutorial; past the river beside the road's first 420 m, leaving the road costs nothing.
            string first = run.Start(kPlay.Concat(new[] { "wait 12", "key A", "wait 1", "key D", "wait 1", "key D", "wait 15" }).ToArray());
            var afterFirst = Saved(run);
            string second = run.Start(kPlay.Concat(new[] { "wait 60" }).ToArray());
            var afterSecond = Saved(run);
            string third = run.Start(kPlay.Concat(new[] { "key A", "wait 1", "key A", "wait 15" }).ToArray());
            var afterThird = Saved(run);

            long[] damage = new[] { first, second, third }.Select(o => Number(o, @"game\.end \{.*, d=(\d+),")).ToArray();
            Assert.True(damage[0] == 0 && damage[1] > 0 && damage[2] < damage[1]);
            Assert.Equal(new[] { 0.0, damage[1], damage[1] }, new[] { afterFirst.bestCrash, afterSecond.bestCrash, afterThird.bestCrash });
        }

        [Fact]
        public void AnEntryAmongOthersAtTheSamePositionIsRemovedFromTheLane()
        {
            var list = new Lane.EntryList<int, Lane.Entry<int>>();
            var entries = Enumerable.Range(0, 3).Select(i => list.SpawnEntry()).ToArray();
            foreach (var entry in entries)
            {
                entry.Init(null, 10f, 4f, 0);
                list.Insert(entry);
            }
            Assert.True(list.Remove(entries[0]));
            Assert.Equal(2, list.Count);
        }
    }

    /// <summary>The crash camera's rules in-process.</summary>
    [Collection("Engine")]
    public class CrashCameraRulesTests
    {
        [Fact]
        public void ADragAfterTheCrashTurnsTheCameraFromWhereTheTouchBeganInAFrameWithNoPhysicsStep()
        {
            Time.timeScale = 1f;
            // Its Start needs the Game scene's manager; the fields are set as its crash handler sets them 3 s after a crash.
            GameObject camera = new GameObject("CrashCamera", typeof(UserCameraInput));
            Host.Make.Set(camera.GetComponent<UserCameraInput>(), "mListening", true);
            Host.Make.Set(camera.GetComponent<UserCameraInput>(), "crashTime", Time.time - 10f);
            EngineHost.Frame();
            while (Time.fixedTime + Time.fixedDeltaTime < Time.time + 1f / 60f + 0.001f)
                EngineHost.Frame();

            EngineHost.SetTouch(new Vector2(960f, 540f), TouchPhase.Began);
            EngineHost.Frame();
            EngineHost.SetTouch(new Vector2(1060f, 540f), TouchPhase.Moved);
            EngineHost.Frame();
            EngineHost.SetTouch(new Vector2(1060f, 540f), TouchPhase.Ended);
            EngineHost.Frame();
            UnityEngine.Object.Destroy(camera);
            EngineHost.Frame();

            // 100 pixels of the screen's 1920 to the right turn it 180 / 19.2 degrees to the right.
            Vector3 forward = camera.transform.rotation * Vector3.forward;
            Assert.Equal(180f / 19.2f, Mathf.Atan2(forward.x, forward.z) * Mathf.Rad2Deg, 1);
        }
    }
}
