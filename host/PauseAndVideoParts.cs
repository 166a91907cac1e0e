using TMPro;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// Issue 6's parts in the scenes. The managers scene: the scene transition (TransitionManager with its Transition,
    /// whose Animator states fade to black, wait there for "Ready" and fade back) and the rewarded video controller.
    /// The game scene: the mixer snapshots GameSceneManager moves between; the pause screen, the "PauseMenu" panel of
    /// a screen manager (PauseMenu has no PauseCanvas here: only the panel's Home opens the car menu,
    /// MenuSceneManager.initiallyOpen); and the two video offers, shown and hidden through their canvas groups: coins
    /// or dynamite after a game (TVPanel) and a test drive before the next (TVPanelDriveCar), with the black screen
    /// that covers a playing video.
    /// </summary>
    public static class PauseAndVideoParts
    {
        // ---- plain data ----

        /// <summary>The transition's fade to black and back, in seconds (no caller gives a length).</summary>
        const float kFadeToBlack = 0.25f;
        const float kFadeFromBlack = 0.25f;

        /// <summary>The pause panel's impression event (PauseMenu logs the same when it shows a PauseCanvas).</summary>
        const string kPauseImpression = "menu.pause";

        /// <summary>The game's mixer snapshots: playing, and paused (the pause and game over move to it).</summary>
        const string kPlayingSnapshot = "Playing";
        const string kPausedSnapshot = "Paused";

        // ---- the managers scene ----

        public static void AddToManagers()
        {
            GameObject manager = Make.Object("TransitionManager", null, typeof(TransitionManager));
            GameObject fade = Make.Ui("Transition", manager.transform, typeof(Image), typeof(Animator), typeof(Transition));
            fade.GetComponent<Image>().color = Color.black;
            RuntimeAnimatorController states = EngineHost.AnimatorController("Transition");
            EngineHost.AddAnimatorState(states, "FadeOut", kFadeToBlack, "Black");
            EngineHost.AddAnimatorState(states, "Black", 0f, null, StateEvent("Black"));
            EngineHost.AddAnimatorState(states, "FadeIn", kFadeFromBlack, "Idle");
            EngineHost.AddAnimatorState(states, "Idle", 0f, null, StateEvent("Idle"));
            EngineHost.AddAnimatorTransition(states, "FadeOut", "SkipToBlack", "Black");
            EngineHost.AddAnimatorTransition(states, "Black", "Ready", "FadeIn");
            fade.GetComponent<Animator>().runtimeAnimatorController = states;
            // Off until TransitionManager starts a transition; the Idle state turns it off again.
            fade.SetActive(false);
            manager.GetComponent<TransitionManager>().Set("m_Transition", fade.GetComponent<Transition>());

            Make.Object("RewardedVideoController", null, typeof(RewardedVideoController));
        }

        static StateMachineEventTrigger StateEvent(string state)
        {
            return ScriptableObject.CreateInstance<StateMachineEventTrigger>().Set("m_StateName", state);
        }

        // ---- the game scene ----

        public static void AddToGame()
        {
            GameObject.Find("GameSceneManager").GetComponent<GameSceneManager>()
                .Set("m_PlayingMixer", new AudioMixerSnapshot { name = kPlayingSnapshot })
                .Set("m_PausedMixer", new AudioMixerSnapshot { name = kPausedSnapshot });
            Pause();
            VideoOffers();
        }

        /// <summary>
        /// The screen manager (added before its panel, so it closes the panel before it wakes) with PauseMenu, and the
        /// "PauseMenu" panel: this run's damage, the best crash, the crashes and their bar, and the buttons.
        /// </summary>
        static void Pause()
        {
            GameObject menus = Make.Ui("Menus", null, typeof(ScreenManager), typeof(PauseMenu));
            GameObject panel = Make.Ui("PauseMenu", menus.transform, typeof(Animator), typeof(PauseScreen), typeof(TrackImpression));
            panel.GetComponent<TrackImpression>().eventName = kPauseImpression;
            PauseScreen screen = panel.GetComponent<PauseScreen>();
            screen.damageCausedText = Label("DamageCaused", panel.transform, "");
            screen.mostDamageCausedText = Label("MostDamageCaused", panel.transform, "");
            screen.crashesCausedText = Label("CrashesCaused", panel.transform, "");
            screen.crashesBar = Make.Ui("CrashesBar", panel.transform, typeof(Image)).GetComponent<Image>();
            NewButton("ResumeButton", panel.transform, "Resume", screen.PlayBtnClick);
            NewButton("RestartButton", panel.transform, "Restart", screen.RestartBtnClick);
            NewButton("HomeButton", panel.transform, "Home", screen.HomeBtnClick);
        }

        /// <summary>The two offer panels (hidden: transparent, not interactable, letting taps through) and the blackout.</summary>
        static void VideoOffers()
        {
            GameObject offers = Make.Ui("VideoOffers");
            GameObject blackOut = Make.Ui("VideoBlackOut", offers.transform, typeof(Image));
            blackOut.GetComponent<Image>().color = Color.black;
            blackOut.SetActive(false);

            GameObject post = Hidden(Make.Ui("VideoOfferPanel", offers.transform, typeof(CanvasGroup), typeof(TVPanel)));
            TVPanel panel = post.GetComponent<TVPanel>();
            GameObject tv = NewButton("WatchVideoButton", post.transform, null, panel.TVPressed);
            panel.TV = (RectTransform)tv.transform;
            panel.Reward = Make.Ui("Reward", tv.transform, typeof(Image)).GetComponent<Image>();
            panel.RewardText = Label("RewardText", tv.transform, "");
            panel.Coin = Picture("Coin");
            panel.Dynamite = Picture("Dynamite");
            GameObject promo = Make.Ui("PromoTextPanel", post.transform);
            panel.PromoTextPanel = (RectTransform)promo.transform;
            panel.PromoText1 = Tmp("PromoText1", promo.transform);
            panel.PromoText2 = Tmp("PromoText2", promo.transform);
            panel.PromoText = Label("PromoText", promo.transform, "");
            panel.PromoText.enabled = false;
            panel.BackButtonText = Label("Label", NewButton("DeclineVideoButton", post.transform, null, panel.BackPressed).transform, "");
            panel.blackOutPanel = blackOut;

            GameObject pre = Hidden(Make.Ui("TestDriveOfferPanel", offers.transform, typeof(CanvasGroup), typeof(TVPanelDriveCar)));
            TVPanelDriveCar drive = pre.GetComponent<TVPanelDriveCar>();
            drive.TV = (RectTransform)NewButton("WatchTestDriveButton", pre.transform, null, drive.TVPressed).transform;
            GameObject drivePromo = Make.Ui("PromoTextPanel", pre.transform);
            drive.PromoTextPanel = (RectTransform)drivePromo.transform;
            drive.PromoText1 = Tmp("PromoText1", drivePromo.transform);
            drive.PromoText2 = Tmp("PromoText2", drivePromo.transform);
            drive.PromoText = Label("PromoText", drivePromo.transform, "");
            drive.PromoText.enabled = false;
            drive.BackButtonText = Label("Label", NewButton("DeclineTestDriveButton", pre.transform, null, drive.BackPressed).transform, "");
            drive.blackOutPanel = blackOut;
        }

        static GameObject Hidden(GameObject panel)
        {
            CanvasGroup group = panel.GetComponent<CanvasGroup>();
            group.alpha = 0f;
            group.interactable = false;
            group.blocksRaycasts = false;
            return panel;
        }

        static Text Label(string name, Transform parent, string text)
        {
            return Make.Ui(name, parent, typeof(Text)).GetComponent<Text>().Set("m_Text", text);
        }

        static TextMeshProUGUI Tmp(string name, Transform parent)
        {
            return Make.Ui(name, parent, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
        }

        /// <summary>A button whose click calls the handler, with a caption label unless the caption is null.</summary>
        static GameObject NewButton(string name, Transform parent, string caption, UnityAction onClick)
        {
            GameObject button = Make.Ui(name, parent, typeof(Image), typeof(Button));
            button.GetComponent<Button>().onClick.AddListener(onClick);
            if (caption != null)
                Label("Caption", button.transform, caption);
            return button;
        }

        static Sprite Picture(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
