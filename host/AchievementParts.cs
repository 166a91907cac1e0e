using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The achievement and social parts of the scenes. Menu scene: the main screen's leaderboard button. Game scene:
    /// the in-game toast (NotificationPanel) with its chime and, where MainMenu is the menu, its achievements and
    /// leaderboard buttons and the achievements list (AchievementUI, one row per achievement from the earned and
    /// locked row prefabs), which MainMenu opens and closes, as do the list's back button and back key.
    /// </summary>
    public static class AchievementParts
    {
        // ---- plain data ----

        const string kPanel = "Achievements";
        const string kTitle = "Achievements";
        /// <summary>TrackImpression's event, sent each time the achievements screen opens.</summary>
        const string kImpressionEvent = "menu.achievements";
        const string kEarned = "Earned";
        const string kLocked = "Locked";
        const string kToastText = "Achievement unlocked";
        const float kChimeSeconds = 1f;

        static GameObject msEarnedRow;
        static GameObject msLockedRow;

        /// <summary>The menu scene's main screen: the leaderboard button.</summary>
        public static void AddToMenu(Transform mainMenu)
        {
            NewButton("LeaderboardButton", mainMenu, "Leaderboard").onClick.AddListener(GameScene.ShowLeaderboards);
        }

        /// <summary>
        /// MainMenu's achievements and leaderboard buttons on its main group, and its achievements list (a root of its
        /// own, so it shows over the game-over screen too; off until MainMenu.OnAchievementPressed turns it on).
        /// </summary>
        public static void AddToMainMenu(MainMenu menu, Transform mainGroup, Camera camera)
        {
            Button achievements = NewButton("AchievementsButton", mainGroup, "Achievements");
            achievements.onClick.AddListener(menu.OnAchievementPressed);
            Button leaderboard = NewButton("LeaderboardButton", mainGroup, "Leaderboard");
            leaderboard.onClick.AddListener(menu.OnLeaderBoardPressed);

            GameObject panel = Make.Ui(kPanel, null, typeof(TrackImpression));
            panel.GetComponent<TrackImpression>().eventName = kImpressionEvent;
            NewLabel("Title", panel.transform, kTitle);
            RectTransform top = (RectTransform)Make.Ui("Top", panel.transform).transform;
            Button back = NewButton("AchievementsBackButton", panel.transform, "Back");
            back.onClick.AddListener(menu.OnAchievementPressed);
            Scrollbar scrollbar = Make.Ui("Scrollbar", panel.transform, typeof(Image), typeof(Scrollbar)).GetComponent<Scrollbar>();

            BuildRows();
            Make.Ui("List", panel.transform, typeof(AchievementUI)).GetComponent<AchievementUI>()
                .Set("AchievementUnLockedPrefab", msEarnedRow)
                .Set("AchievementLockedPrefab", msLockedRow)
                .Set("BackButton", back)
                .Set("AchButton", achievements)
                .Set("UICam", camera)
                .Set("scrollBar", scrollbar)
                .Set("panelTop", top)
                .Set("remembererBottom", back.gameObject.AddComponent<SelectionRememberer>())
                .Set("remembererTop", achievements.gameObject.AddComponent<SelectionRememberer>())
                .Set("remembererTop2", leaderboard.gameObject.AddComponent<SelectionRememberer>());
            panel.SetActive(false);
            menu.UIAchievements = panel;
            menu.AchievementBackButton = back.gameObject;
        }

        /// <summary>The toast NotificationPanel flips in and out (its own root, over the HUD) and its chime.</summary>
        public static void AddToGame()
        {
            GameObject root = Make.Ui("Notification", null, typeof(NotificationPanel));
            GameObject toast = Make.Ui("Toast", root.transform, typeof(CanvasRenderer), typeof(Image));
            NewLabel("Text", toast.transform, kToastText);
            AudioSource chime = Make.Object("Chime", root.transform, typeof(AudioSource)).GetComponent<AudioSource>();
            chime.playOnAwake = false;
            chime.clip = AudioClip.Create("Chime", (int)(kChimeSeconds * 44100), 1, 44100, false);
            root.GetComponent<NotificationPanel>().panel = toast.GetComponent<CanvasRenderer>();
            root.GetComponent<NotificationPanel>().chime = chime;
        }

        /// <summary>The row prefabs, made once: an earned row, and a locked row with its coins and progress bar.</summary>
        static void BuildRows()
        {
            if (msEarnedRow != null)
                return;
            EngineHost.BuildAssets(() =>
            {
                msEarnedRow = NewRow("AchievementEarned", kEarned).gameObject;
                AchievementUIElement locked = NewRow("AchievementLocked", kLocked);
                locked.coinsLabel = NewLabel("Coins", locked.transform, "");
                locked.coinFill = Make.Ui("CoinFill", locked.transform, typeof(Image)).GetComponent<Image>();
                locked.progress = NewLabel("Progress", locked.transform, "");
                msLockedRow = locked.gameObject;
            });
        }

        static AchievementUIElement NewRow(string name, string state)
        {
            GameObject row = Make.Ui(name, null, typeof(Image), typeof(Button), typeof(LayoutElement), typeof(AchievementUIElement));
            AchievementUIElement element = row.GetComponent<AchievementUIElement>();
            element.title1 = Make.Ui("Title1", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            element.title2 = Make.Ui("Title2", row.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            element.textLabel = NewLabel("Text", row.transform, "");
            element.Badge = Make.Ui("Badge", row.transform, typeof(Image)).GetComponent<Image>();
            NewLabel("State", row.transform, state);
            return element;
        }

        static Button NewButton(string name, Transform parent, string label)
        {
            GameObject go = Make.Ui(name, parent, typeof(Image), typeof(Button));
            NewLabel("Label", go.transform, label);
            return go.GetComponent<Button>();
        }

        static Text NewLabel(string name, Transform parent, string text)
        {
            return Make.Ui(name, parent, typeof(Text)).GetComponent<Text>().Set("m_Text", text);
        }
    }
}
