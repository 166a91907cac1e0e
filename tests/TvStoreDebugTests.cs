/*
 * Runs the game through HostRun with typed commands (keys, taps, waits, screen dumps) and checks
 * the printed lines for TV remote navigation, the frame-rate counter's display and session report,
 * and the back key's route to the quit dialog. The second class, in the shared "Engine"
 * collection, drives components in-process frame by frame with EngineHost. It covers page dots,
 * one back press between two handlers, and the quality steps FPS makes. Each in-process test
 * destroys what it made and then runs one more frame, so the next test starts without these
 * objects.
 */
using System;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

namespace Tests
{
    /// <summary>Issue 9's TV, store and debug jobs, each from the start command with typed input.</summary>
    public class TvStoreDebugTests
    {
        [Fact]
        public void OnATvTheRemotesPadMovesTheSelectionItsOkSubmitsAndTheTvTextsShow()
        {
            HostRun run = new HostRun();
            // Both values go into this run's own Environment, not the test process's, so other
            // runs started meanwhile keep the ordinary device.
            run.Environment["DEVICE_TV"] = "1";
            run.Environment["ADS_NO_FILL"] = "1";

            // The main screen's column (Garage first), then a first run that ends in the centre barrier; at game over
            // Play is selected and the pad steps right to Back.
            string output = run.Start("key DownArrow", "key UpArrow", "key Return", "wait 0.2", "screen", "tap PlayButton", "wait 2", "screen",
                "key A", "wait 1", "key A", "wait 1", "key A", "wait 15", "key RightArrow", "key Return", "wait 1", "screen");

            Assert.Contains("[screen] Canvas/CarMenu/Footer/PlayButton/Label: Play", output);
            Assert.Contains("[screen] HUD/Tooltip/SwitchLaneArrow/Hint: Press left or right to change lanes", output);
            // Only the last screen dump is searched, the one after Back was taken at game over, so
            // it shows that Back led to the main screen.
            Assert.Contains("[screen] Canvas/MainMenu/GarageButton/Label: Garage", output.Substring(output.LastIndexOf("> screen")));
            // An exception anywhere fails the test, even when every expected text was printed.
            Assert.DoesNotContain("[exception]", output);
        }

        [Fact]
        public void TheFrameRateCounterShowsTheRateAndReportsTheSessionWhenItsSceneCloses()
        {
            string output = new HostRun().Start("wait 1", "screen", "tap GarageButton", "tap PlayButton", "wait 1");

            // Every frame here takes 1/60 s, so the counter reads exactly 60.00.
            Assert.Contains("[screen] FPS: 60.00 FPS", output);
            // The game and crash averages are 0.00 because the report comes as the menu scene
            // closes, before any game frame was counted.
            Assert.Matches(new Regex(@"\[FPS\] Average FPS \(overall/menu/game/crash\): [\d.]+/[\d.]+/0\.00/0\.00"), output);
        }

        [Fact]
        public void BackFromTheGarageReturnsToTheMainScreenAndOnlyBackThereAsksToQuit()
        {
            // The first Escape is pressed in the garage and the second on the main screen, where
            // Quit then answers the dialog.
            string output = new HostRun().Start("tap GarageButton", "key Escape", "wait 0.2", "screen", "key Escape", "tap Quit");

            Assert.Contains("[screen] Canvas/MainMenu/GarageButton/Label: Garage", output);
            int asked = Regex.Matches(output, Regex.Escape("[dialog] Alert: Do you really want to quit? [Quit] [Return]")).Count;
            // The quit question is asked exactly once, and it comes after the last Escape, so the
            // Escape in the garage did not ask.
            Assert.Equal(1, asked);
            Assert.True(output.IndexOf("[dialog] Alert") > output.LastIndexOf("> key Escape"));
            Assert.Contains("[platform] MoveTaskToBack", output.Substring(output.IndexOf("> tap Quit")));
        }
    }

    /// <summary>
    /// The rules in-process: the unlock panels' page dots, the frame-rate counter's
    /// quality steps (the stand-in's frames are always 1/60 s, so the tests move FPS's public bounds around 60),
    /// and one back press taken by one handler.
    /// </summary>
    [Collection("Engine")]
    public class TvStoreDebugRulesTests
    {
        [Fact]
        public void PageDotsAreReplacedOnEveryInitAndTheCurrentDotFollowsThePage()
        {
            GameObject dot = new GameObject("Dot");
            GameObject current = new GameObject("Current");
            MultiPageIndicator dots = new GameObject("Dots").AddComponent<MultiPageIndicator>();
            dots.unselectedPrefab = dot;
            dots.selectedPrefab = current;

            // With page 2 of 3 chosen, the third child is the selected prefab's clone.
            dots.Init(3);
            dots.indicatedPage.Value = 2;
            Assert.Equal(3, dots.transform.childCount);
            Assert.Equal("Current(Clone)", dots.transform.GetChild(2).name);

            // A second Init replaces the dots, so there are two children and not five.
            dots.Init(2);
            dots.indicatedPage.Value = 1;
            Assert.Equal(2, dots.transform.childCount);
            Assert.Equal("Current(Clone)", dots.transform.GetChild(1).name);

            // With no pages, no dots are left, and setting page 0 must not throw.
            dots.Init(0);
            dots.indicatedPage.Value = 0;
            Assert.Equal(0, dots.transform.childCount);
        }

        [Fact]
        public void ABackPressTakenByOneScreensHandlerTakesTheOtherBackNoFurther()
        {
            GameObject screens = new GameObject("Screens");
            foreach (string name in new[] { "MainMenu", "CarMenu", "Shop" })
                new GameObject(name, typeof(Animator)).transform.SetParent(screens.transform, false);
            ScreenManager manager = screens.AddComponent<ScreenManager>();
            // Two handlers on one object both see the same Escape press in the same frame.
            GameObject handlers = new GameObject("Handlers", typeof(BackKeyToMenuScreenHandler), typeof(BackKeyToMenuScreenHandler));
            try
            {
                foreach (BackKeyToMenuScreenHandler handler in handlers.GetComponents<BackKeyToMenuScreenHandler>())
                    handler.backToWhatever = true;
                manager.OpenPanel("MainMenu");
                manager.OpenPanel("CarMenu");
                manager.OpenPanel("Shop");
                // The key is pressed in one frame and released in the next.
                EngineHost.SetKey(KeyCode.Escape, true);
                EngineHost.Frame();
                EngineHost.SetKey(KeyCode.Escape, false);
                EngineHost.Frame();

                // Shop goes back one step to CarMenu only; had the second handler also acted,
                // MainMenu would be open.
                Assert.True(screens.transform.Find("CarMenu").gameObject.activeSelf);
                Assert.False(screens.transform.Find("MainMenu").gameObject.activeSelf);
            }
            finally
            {
                UnityEngine.Object.Destroy(handlers);
                UnityEngine.Object.Destroy(screens);
                EngineHost.Frame();
            }
        }

        [Fact]
        public void TooFewFramesDropTheQualityAndARaiseWaitsOutACoolDownThatDoublesWithEachDrop()
        {
            Time.timeScale = 1f;
            // Ten raises reach the top quality level, so a drop and a raise can both be seen.
            for (int i = 0; i < 10; i++)
                QualitySettings.IncreaseLevel();
            int top = QualitySettings.GetQualityLevel();
            GameObject counter = new GameObject("FPS", typeof(GUIText), typeof(FPS));
            try
            {
                // 60 frames a second is too few below 70: after the half-second start block and eight readings, one drop.
                FPS.lowerBound = 70f;
                EngineHost.Run(2.5f);
                Assert.Equal(top - 1, QualitySettings.GetQualityLevel());

                // 60 is plenty above 50, but the first drop blocks raising for 5 s of sampled time.
                FPS.lowerBound = 30f;
                // Four seconds stay inside the 5 s cool-down; the next three pass it, and quality
                // returns to the top.
                EngineHost.Run(4f);
                Assert.Equal(top - 1, QualitySettings.GetQualityLevel());
                EngineHost.Run(3f);
                Assert.Equal(top, QualitySettings.GetQualityLevel());

                // The second drop blocks raising for 10 s.
                FPS.lowerBound = 70f;
                // 1.7 s gives enough readings for the second drop, because the counter's start
                // block was already served.
                EngineHost.Run(1.7f);
                Assert.Equal(top - 1, QualitySettings.GetQualityLevel());
                FPS.lowerBound = 30f;
                // After the second drop, 8 s stays inside the doubled 10 s cool-down; 4 s more
                // passes it.
                EngineHost.Run(8f);
                Assert.Equal(top - 1, QualitySettings.GetQualityLevel());
                EngineHost.Run(4f);
                Assert.Equal(top, QualitySettings.GetQualityLevel());
            }
            finally
            {
                // The bound is static and shared by later tests, so it is put back to 30.
                FPS.lowerBound = 30f;
                UnityEngine.Object.Destroy(counter);
                EngineHost.Frame();
            }
        }
    }
}
