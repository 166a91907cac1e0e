using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using static Tests.TestSaves;

namespace Tests
{
    /// <summary>
    /// What issue 5's tests share. A test's player is one who has played before (no tutorial: the car starts in lane 2,
    /// traffic in every lane) and may bring coins and dynamite: a save of the same player from another device, in the
    /// game's own format, as the program finds it in PlayerPrefs at the start. The car menu shows the cars in the order
    /// Compact, Coupe, Pickup, CopCar, IceTruck, Hackervan, Hovercraft, Tank.
    /// </summary>
    static class PowerUpPlay
    {
        public const string Crashed = "Analytics.CustomEvent player.crashed";

        /// <summary>A player with this much more than the start's coins, this dynamite, and some time played.</summary>
        public static HostRun Player(long coins = 0, int dynamite = 0)
        {
            return new HostRun().WithPrefs(new Dictionary<string, string>
            {
                [GameGlobals.playerDataPrefsKey] = Save(data =>
                {
                    new PlayerBalance(data, "Coins", 1000).CreditAmount(coins);
                    var sticks = new PlayerStackableItem(data, "Dynamite", 0);
                    if (dynamite > 0)
                        data.PurchaseStackableItem(sticks.itemId, dynamite, null, 0);
                    new PlayerStatistic(data, "GameTime", 0).AddAmount(100);
                }),
            });
        }

        /// <summary>The player's run: the start's commands, then these.</summary>
        public static string Run(HostRun run, string[] start, params string[] commands)
        {
            return run.Start(start.Concat(commands).ToArray());
        }

        /// <summary>The power-ups on the power-up panel's second page (it shows four, cheapest first).</summary>
        static readonly string[] kSecondPage = { "Blow", "Explosive" };

        /// <summary>To the garage, on to the n-th car, buy it, optionally buy and pick a power-up, play, and let the start pass.</summary>
        public static string[] Play(int car, string powerUp = null)
        {
            var commands = new[] { "tap GarageButton" }.Concat(Enumerable.Repeat("tap NextCarButton", car));
            if (car > 0)
                commands = commands.Append("tap UnlockButton");
            if (powerUp != null)
                commands = commands.Concat(new[] { "tap PowerUpTab" })
                    .Concat(kSecondPage.Contains(powerUp) ? new[] { "tap PowerUpPageNext" } : new string[0])
                    .Concat(new[] { "tap " + powerUp, "tap PowerUpUnlockButton" });
            return commands.Concat(new[] { "tap PlayButton", "wait 3" }).ToArray();
        }

        /// <summary>A double tap in the middle of the screen.</summary>
        public static readonly string[] DoubleTap = { "touch 960 540", "touch 960 540" };

        /// <summary>The text after the first line that contains the mark.</summary>
        public static string After(string output, string mark)
        {
            int at = output.IndexOf(mark, StringComparison.Ordinal);
            Assert.True(at >= 0, "no \"" + mark + "\" in the output");
            return output.Substring(at + mark.Length);
        }

        /// <summary>The text before the first line that contains the mark (all of it without one).</summary>
        public static string Before(string output, string mark)
        {
            int at = output.IndexOf(mark, StringComparison.Ordinal);
            return at >= 0 ? output.Substring(0, at) : output;
        }

        /// <summary>A car of the traffic took damage (its indicator shows).</summary>
        public const string TrafficDamaged = @"\[ui\] SpawnPools/Vehicles/\w+\(Clone\)/Mesh/DamageIndicator: [\d,]+ \$";

        /// <summary>Seconds ("wait 1" commands) until the player crashed.</summary>
        public static int SecondsToCrash(string output)
        {
            string before = output.Substring(0, output.IndexOf(Crashed, StringComparison.Ordinal));
            return Regex.Matches(before, "> wait 1\n").Count;
        }
    }

    /// <summary>Issue 5's jobs of the power-ups, the dynamite, the rockets and the water, then the rules they rest on.</summary>
    public class PowerUpTests
    {
        // ---- the jobs ----

        [Fact]
        public void BoostFiresNitroOnADoubleTapAndACrashWhileBoostingExplodes()
        {
            // The start lane's next car is a truck: at nitro speed the car runs into it at once.
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 700), PowerUpPlay.Play(0, "Boost"), PowerUpPlay.DoubleTap.Concat(new[] { "wait 3" }).ToArray());

            string boost = PowerUpPlay.After(output, "[sound] Nitro");
            Assert.Contains("[sound] Explosion", PowerUpPlay.After(boost, PowerUpPlay.Crashed));
        }

        [Fact]
        public void JumpSpinsTheCarOnASwipeUpOnceAtATime()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(), PowerUpPlay.Play(0, "Jump"), "key D", "wait 2", "swipe up", "wait 0.2", "swipe up", "wait 3");

            Assert.Single(Regex.Matches(output, @"\[sound\] Jump\n"));
            Assert.DoesNotContain(PowerUpPlay.Crashed, output);
        }

        [Fact]
        public void ExplosiveBlowsTheCarUpOnADoubleTap()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 2500), PowerUpPlay.Play(0, "Explosive"), PowerUpPlay.DoubleTap.Concat(new[] { "wait 2" }).ToArray());

            Assert.Contains("[sound] Explosion", PowerUpPlay.After(output, PowerUpPlay.Crashed));
        }

        [Fact]
        public void TheMKeyFiresTheExplosiveAndTheBoostOnlyWhenNotPaused()
        {
            string[] pausedThenNot = { "tap PauseButton", "key M", "wait 1", "tap ResumeButton", "key M", "wait 1" };
            string explosive = PowerUpPlay.Run(PowerUpPlay.Player(coins: 2500), PowerUpPlay.Play(0, "Explosive"), pausedThenNot);
            string boost = PowerUpPlay.Run(PowerUpPlay.Player(coins: 700), PowerUpPlay.Play(0, "Boost"), pausedThenNot);

            Assert.DoesNotContain(PowerUpPlay.Crashed, PowerUpPlay.Before(explosive, "> tap ResumeButton"));
            Assert.Contains(PowerUpPlay.Crashed, PowerUpPlay.After(explosive, "> tap ResumeButton"));
            Assert.DoesNotContain("[sound] Nitro", PowerUpPlay.Before(boost, "> tap ResumeButton"));
            Assert.Contains("[sound] Nitro", PowerUpPlay.After(boost, "> tap ResumeButton"));
        }

        [Fact]
        public void BlowCrashesTheTrafficItBlowsAt()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 1500), PowerUpPlay.Play(0, "Blow"), "key A", "wait 20");

            // Blown, not hit by the rocket strike the rockets in lane 1 bring on, nor run into.
            string blown = PowerUpPlay.Before(PowerUpPlay.Before(output, "[sound] RocketLaunch"), PowerUpPlay.Crashed);
            Assert.Matches(PowerUpPlay.TrafficDamaged, blown);
        }

        [Fact]
        public void MagnetBringsTheCarAheadCloserSoTheCarReachesItSooner()
        {
            string[] seconds = Enumerable.Repeat("wait 1", 40).ToArray();
            string without = PowerUpPlay.Run(PowerUpPlay.Player(), PowerUpPlay.Play(0), seconds);
            string with = PowerUpPlay.Run(PowerUpPlay.Player(coins: 300), PowerUpPlay.Play(0, "Magnet"), seconds);

            Assert.True(PowerUpPlay.SecondsToCrash(with) < PowerUpPlay.SecondsToCrash(without));
        }

        [Fact]
        public void DynamiteIsShownInTheRunAndItsButtonBlowsUpTheCrashedCarWithOneStickLessAndWithNoneLeftTheButtonGoesAndTheReturnKeyOnlySoundsAFailure()
        {
            // Two lanes to the left run into the centre barrier; the button shows once the car has crashed.
            string output = PowerUpPlay.Run(PowerUpPlay.Player(dynamite: 1), PowerUpPlay.Play(0), "key A", "wait 1", "key A", "wait 1", "screen",
                "tap DynamiteButton", "wait 1", "tap DynamiteButton", "key Return", "wait 1");

            Assert.Contains("[screen] HUD/DynamiteButton/Count: 1", output);
            string used = PowerUpPlay.After(output, "> tap DynamiteButton");
            Assert.Contains("[ui] HUD/DynamiteButton/Count: 0", used);
            Assert.Contains("[sound] TntBlast", used);
            Assert.Contains("Analytics.CustomEvent dynamite.used", used);
            string none = PowerUpPlay.After(used, "[ui] HUD/DynamiteButton/Count: 0");
            Assert.Contains("[host] nothing active named DynamiteButton", none);
            Assert.Contains("[sound] FailedSound", none);
            Assert.Single(Regex.Matches(output, @"\[sound\] TntBlast"));
        }

        [Fact]
        public void ThreeRocketsLaunchTheHelicopterStrikeOnTheCarsAheadAndTheRocketCountStartsAgainAfterAStrike()
        {
            // The right-hand lane has no car ahead for a while, and rockets lie in it.
            string output = PowerUpPlay.Run(PowerUpPlay.Player(), PowerUpPlay.Play(0), "key D", "wait 30");

            Assert.Contains("[ui] HUD/InGame/RocketPanel/Rockets: 1/3", output);
            string strike = PowerUpPlay.After(PowerUpPlay.After(output, "Rockets: 2/3"), "Analytics.CustomEvent game.action.rocketstrike");
            Assert.Contains("[sound] RocketLaunch", strike);
            Assert.Contains("[sound] RocketBlast", strike);
            Assert.Matches(PowerUpPlay.TrafficDamaged, strike);
            Assert.StartsWith("1/3", PowerUpPlay.After(strike, "[ui] HUD/InGame/RocketPanel/Rockets: "));
        }

        [Fact]
        public void ACarThatLeavesTheRoadIntoTheRiverSplashesAndCountsAsUnderwater()
        {
            HostRun run = PowerUpPlay.Player();
            // Past lane 3 the car leaves the road on the right, where the river runs.
            string output = PowerUpPlay.Run(run, PowerUpPlay.Play(0), "key D", "wait 0.5", "key D", "wait 15");

            string water = PowerUpPlay.After(output, "[sound] Splash");
            Assert.Contains("[sound] Bubbles", water);
            Assert.Equal(1, SavedStatistic(run, "numCarsUnderwater"));
        }

        // ---- the rules ----

        [Fact]
        public void TheBoostRefillsInTwoSecondsAndTheJumpAsItsSpinEnds()
        {
            string boost = PowerUpPlay.Run(PowerUpPlay.Player(coins: 700), PowerUpPlay.Play(0, "Boost"),
                new[] { "key D", "wait 2" }.Concat(PowerUpPlay.DoubleTap).Concat(new[] { "wait 1" }).Concat(PowerUpPlay.DoubleTap)
                    .Concat(new[] { "wait 1.1" }).Concat(PowerUpPlay.DoubleTap).ToArray());
            string jump = PowerUpPlay.Run(PowerUpPlay.Player(), PowerUpPlay.Play(0, "Jump"), "key D", "wait 2", "swipe up", "wait 3", "swipe up", "wait 1");

            Assert.Equal(2, Regex.Matches(boost, @"\[sound\] Nitro\n").Count);
            Assert.Equal(2, Regex.Matches(jump, @"\[sound\] Jump\n").Count);
        }

    }

    /// <summary>Issue 5's special vehicles, each a car of the car menu, then the tank's lane rule.</summary>
    public class VehicleTests
    {
        [Fact]
        public void ThePickupDetonatesItselfOnADoubleTap()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 800), PowerUpPlay.Play(2), PowerUpPlay.DoubleTap.Concat(new[] { "wait 2" }).ToArray());

            Assert.Contains("[ui] HUD/Tooltip/Text: Swipe up to detonate", output);
            Assert.Contains("[sound] Explosion", PowerUpPlay.After(output, PowerUpPlay.Crashed));
        }

        [Fact]
        public void ThePickupDetonatesOnTheSpaceKeyOnlyWhenNotPaused()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 800), PowerUpPlay.Play(2),
                "tap PauseButton", "key Space", "wait 1", "tap ResumeButton", "key Space", "wait 1");

            Assert.DoesNotContain(PowerUpPlay.Crashed, PowerUpPlay.Before(output, "> tap ResumeButton"));
            Assert.Contains("[sound] Explosion", PowerUpPlay.After(PowerUpPlay.After(output, "> tap ResumeButton"), PowerUpPlay.Crashed));
        }

        [Fact]
        public void TheHackervanTakesOverTheCarAheadAndDrivesOnAsIt()
        {
            // With seed 9 the start lane's next car, reached after some seconds, is a car (not a truck).
            HostRun run = PowerUpPlay.Player(coins: 1800);
            run.Environment["UNITY_SEED"] = "9";
            string[] tries = Enumerable.Range(0, 20).SelectMany(_ => PowerUpPlay.DoubleTap.Append("wait 1")).ToArray();
            string output = PowerUpPlay.Run(run, PowerUpPlay.Play(5), tries.Concat(new[] { "screen" }).ToArray());

            string hacked = PowerUpPlay.After(PowerUpPlay.After(output, "[sound] HackInRange"), "Hacked");
            Assert.DoesNotContain("Plate: Hackervan", hacked);
            Assert.DoesNotContain(PowerUpPlay.Crashed, output);
        }

        [Fact]
        public void TheHovercraftBlowsTheCarsItPassesAside()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 2200), PowerUpPlay.Play(6), "key A", "wait 20");

            string blown = PowerUpPlay.Before(PowerUpPlay.Before(output, "[sound] RocketLaunch"), PowerUpPlay.Crashed);
            Assert.Matches(PowerUpPlay.TrafficDamaged, blown);
        }

        [Fact]
        public void TheIceTruckPlaysItsMusicJumpsOnASwipeUpAndPaysForTheConesItCollects()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 1200), PowerUpPlay.Play(4), "swipe up", "wait 40");

            Assert.Contains("[sound] IceTruckMusic", output);
            Assert.Contains("[sound] IceJump", PowerUpPlay.After(output, "> swipe up"));
            Assert.Contains("[ui] SpawnPools/Text/CoinsEarnedText(Clone): + 10", PowerUpPlay.After(output, "[sound] IceCream"));
        }

        [Fact]
        public void TheCopCarSoundsItsSirenOnADoubleTapAndItsHornOnATap()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 1000), PowerUpPlay.Play(3), new[] { "key Space" }.Concat(PowerUpPlay.DoubleTap).ToArray());

            Assert.Contains("[sound] Honk", PowerUpPlay.After(output, "> key Space"));
            Assert.Contains("[sound] Siren", PowerUpPlay.After(output, "> touch 960 540"));
        }

        [Fact]
        public void TheTankDrivesThroughTheTrafficInItsLane()
        {
            string output = PowerUpPlay.Run(PowerUpPlay.Player(coins: 3000), PowerUpPlay.Play(7), "wait 40", "screen");

            Assert.True(Number(output, @"\[screen\] HUD/InGame/Damage: ([\d,]+)") > 0);
            Assert.DoesNotContain(PowerUpPlay.Crashed, output);
        }

        [Fact]
        public void TheTankKeepsOutOfTheCentreWhereTheRoadIsClosedWhereACarRunsIntoTheBarrier()
        {
            string[] twoLeft = { "key A", "wait 1", "key A", "wait 10" };
            string car = PowerUpPlay.Run(PowerUpPlay.Player(), PowerUpPlay.Play(0), twoLeft);
            string tank = PowerUpPlay.Run(PowerUpPlay.Player(coins: 3000), PowerUpPlay.Play(7), twoLeft);

            Assert.Contains(PowerUpPlay.Crashed, car);
            Assert.DoesNotContain(PowerUpPlay.Crashed, tank);
        }
    }

    /// <summary>
    /// The water's rules in-process: a surface (a trigger box from the ground up to 6 m, its level at 3 m, shown without
    /// a tile) and bodies of 1 m boxes put into it by hand (kinematic, so they stay where they are put).
    /// </summary>
    [Collection("Engine")]
    public class WaterRulesTests
    {
        const float kLevel = 3f;

        static GameObject Surface()
        {
            GameObject water = new GameObject("Water", typeof(BoxCollider), typeof(WaterSurface));
            water.transform.position = new Vector3(0f, kLevel, 0f);
            water.GetComponent<BoxCollider>().isTrigger = true;
            water.GetComponent<BoxCollider>().size = new Vector3(40f, 2f * kLevel, 40f);
            water.GetComponent<WaterSurface>().controlledByParts = false;
            return water;
        }

        /// <summary>A water controller whose water always shows, with its high and low quality water and a ripple.</summary>
        static WaterController Controller()
        {
            GameObject go = new GameObject("WaterController");
            go.SetActive(false);
            WaterController controller = go.AddComponent<WaterController>();
            controller.fullQuality = new GameObject("WaterHigh");
            controller.lowQuality = new GameObject("WaterLow");
            controller.rippleEffect = new GameObject("Ripple", typeof(ParticleEmitter)).GetComponent<ParticleEmitter>();
            foreach (GameObject part in new[] { controller.fullQuality, controller.lowQuality, controller.rippleEffect.gameObject })
                part.transform.SetParent(go.transform, false);
            controller.alwaysActive = true;
            go.SetActive(true);
            return controller;
        }

        static GameObject Body(string name, float x, float y)
        {
            GameObject body = new GameObject(name, typeof(Rigidbody), typeof(BoxCollider));
            body.GetComponent<Rigidbody>().isKinematic = true;
            body.transform.position = new Vector3(x, y, 0f);
            return body;
        }

        /// <summary>The controller's ripples that are emitting.</summary>
        static int Ripples()
        {
            return UnityEngine.Object.FindObjectsOfType<ParticleEmitter>().Count(r => r.emit && r.transform.parent != null && r.transform.parent.name == "WaterParticles");
        }

        /// <summary>Removes the objects and the ripples' holder.</summary>
        static void Remove(params GameObject[] objects)
        {
            foreach (GameObject o in objects.Append(GameObject.Find("WaterParticles")))
            {
                if (o != null)
                    UnityEngine.Object.Destroy(o);
            }
            EngineHost.Frame();
        }

        [Fact]
        public void ANewWaterControllerShowsItsWaterAfterTheLastOneShowedIts()
        {
            Time.timeScale = 1f;
            WaterController first = Controller();
            EngineHost.Run(0.1f);
            bool firstShown = first.fullQuality.activeSelf || first.lowQuality.activeSelf;
            Remove(first.gameObject);

            WaterController second = Controller();
            EngineHost.Run(0.1f);
            bool secondShown = second.fullQuality.activeSelf || second.lowQuality.activeSelf;
            Remove(second.gameObject);
            Assert.True(firstShown && secondShown);
        }

        [Fact]
        public void ABodyThatRisesOutOfTheWaterOrIsDestroyedInItLeavesNoRippleRunning()
        {
            Time.timeScale = 1f;
            GameObject water = Surface();
            WaterController controller = Controller();
            GameObject rising = Body("Rising", -5f, kLevel);
            GameObject destroyed = null;
            var ripples = new List<int>();
            try
            {
                EngineHost.Run(0.1f);
                ripples.Add(Ripples());
                rising.transform.position = new Vector3(-5f, 10f, 0f);
                EngineHost.Run(0.1f);
                ripples.Add(Ripples());

                destroyed = Body("Destroyed", 5f, kLevel);
                EngineHost.Run(0.1f);
                ripples.Add(Ripples());
                UnityEngine.Object.Destroy(destroyed);
                EngineHost.Run(0.1f);
                ripples.Add(Ripples());
            }
            finally
            {
                Remove(water, controller.gameObject, rising, destroyed);
            }
            Assert.Equal(new[] { 1, 0, 1, 0 }, ripples);
        }

        [Fact]
        public void WhenABodyLeavesTheWaterTheNextBodyKeepsAllItsColliders()
        {
            Time.timeScale = 1f;
            GameObject water = Surface();
            WaterController controller = Controller();
            GameObject leaving = Body("Leaving", -5f, 1f);
            EngineHost.Run(0.1f);
            // A car with its hull in the surface and its roof above it, inside the water's box.
            GameObject car = Body("Car", 5f, kLevel);
            EngineHost.Run(0.1f);
            GameObject roof = new GameObject("Roof", typeof(BoxCollider));
            roof.transform.SetParent(car.transform, false);
            roof.transform.localPosition = new Vector3(0f, 1.5f, 0f);
            int ripples;
            try
            {
                EngineHost.Run(0.1f);
                leaving.transform.position = new Vector3(-5f, 10f, 0f);
                EngineHost.Run(0.1f);
                // The car sinks: the hull goes under (no ripple), the roof into the surface, where it ripples.
                car.transform.position = new Vector3(5f, kLevel - 1.5f, 0f);
                EngineHost.Run(0.1f);
                ripples = Ripples();
            }
            finally
            {
                Remove(water, controller.gameObject, leaving, car);
            }
            Assert.Equal(1, ripples);
        }

        [Fact]
        public void ABodyGoingUnderWithNoWaterControllerRaisesNoError()
        {
            Time.timeScale = 1f;
            Assert.Null(WaterController.active);
            GameObject water = Surface();
            StringWriter output = new StringWriter();
            TextWriter console = Console.Out;
            Console.SetOut(output);
            try
            {
                GameObject body = Body("Sinking", 0f, 1f);
                EngineHost.Run(0.1f);
                Remove(water, body);
            }
            finally
            {
                Console.SetOut(console);
            }
            Assert.DoesNotContain("Exception", output.ToString());
        }
    }
}
