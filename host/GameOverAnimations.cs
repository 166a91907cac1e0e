using UnityEngine;

namespace Host
{
    /// <summary>
    /// The animations of the game-over screen as its scripts wait for them: the canvas shows and hides itself
    /// (GameOverCanvas: OnShownAnimationCompleted, Disable), and each queued achievement's panel shows with a stamp
    /// and its coins (AchievementPanel hands PlayStampSound and PlayCoinSound up to the canvas) and hides again.
    /// </summary>
    public static class GameOverAnimations
    {
        // ---- plain data (seconds) ----

        const float kPanelShow = 0.5f;
        const float kPanelHide = 0.5f;
        const float kPanelReduce = 0.3f;
        const float kAchievementShow = 1.5f;
        const float kAchievementStamp = 0.6f;
        const float kAchievementCoins = 1.0f;
        const float kAchievementHide = 0.4f;

        /// <summary>Gives the canvas's and the achievement panel's animators their controllers.</summary>
        public static void Add(GameOverCanvas canvas)
        {
            RuntimeAnimatorController panel = EngineHost.AnimatorController("GameOverCanvas");
            EngineHost.AddAnimatorState(panel, "PanelShow", kPanelShow);
            EngineHost.AddAnimatorEvent(panel, "PanelShow", kPanelShow, "OnShownAnimationCompleted");
            EngineHost.AddAnimatorState(panel, "PanelHide", kPanelHide);
            EngineHost.AddAnimatorEvent(panel, "PanelHide", kPanelHide, "Disable");
            // Makes room for the video panel; nothing waits for it.
            EngineHost.AddAnimatorState(panel, "PanelReduce", kPanelReduce);
            canvas.GetComponent<Animator>().runtimeAnimatorController = panel;

            RuntimeAnimatorController achievement = EngineHost.AnimatorController("AchievementPanel");
            EngineHost.AddAnimatorState(achievement, "AchievementShow", kAchievementShow);
            EngineHost.AddAnimatorEvent(achievement, "AchievementShow", kAchievementStamp, "DelegateMessageUpwards", "PlayStampSound");
            EngineHost.AddAnimatorEvent(achievement, "AchievementShow", kAchievementCoins, "DelegateMessageUpwards", "PlayCoinSound");
            EngineHost.AddAnimatorEvent(achievement, "AchievementShow", kAchievementShow, "OnShowAnimationFinished");
            EngineHost.AddAnimatorState(achievement, "AchievementHide", kAchievementHide);
            EngineHost.AddAnimatorEvent(achievement, "AchievementHide", kAchievementHide, "OnHideAnimationFinished");
            canvas.achievementPanel.GetComponent<Animator>().runtimeAnimatorController = achievement;
        }
    }
}
