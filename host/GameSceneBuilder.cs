using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The game scene: the game data loader, GameSceneManager with its scene manager, the Autobahn on its terrain
    /// part (the road's layout), the camera rig, the car mesh pool, the HUD (coins, damage, multiplier, hit list,
    /// tooltip), the game-over menu with its canvas, and the event system.
    /// Where the game data names a menu scene, GameSceneManager starts the run itself (m_TriggerStart), reached from the
    /// car menu's Play (GameDataManager.LaunchGame); where it names none, this scene also holds the TimeManager and
    /// MainMenu (host/MainMenuParts.cs), which is the menu and starts each run.
    /// </summary>
    public static class GameSceneBuilder
    {
        // ---- plain data ----

        /// <summary>Start: road position and lanes (lane 3 is the right-hand lane; the tutorial starts there).</summary>
        const float kStartPosition = 0f;
        const int kStartLane = 2;
        const int kTutorialStartLane = 3;

        /// <summary>
        /// One round of the road's layout, repeated: runs of straight parts (15 each) and gentle curves
        /// (length, degrees). The curves stay gentle: the physics stand-in sees colliders as world-aligned boxes, so
        /// a road heading far off its start direction would make cars in neighbouring lanes touch.
        /// </summary>
        static readonly (int straights, float curveLength, float curveDegree)[] kRoadRound =
        {
            (30, 25f, 5f),
            (30, 25f, -5f),
        };

        /// <summary>The curve piece is modelled the other way round, as the Autobahn's own curves use it.</summary>
        const float kCurvePieceTurn = 180f;

        /// <summary>The camera rig's height over the road and its start distance behind the car.</summary>
        const float kCameraHeight = 5f;

        /// <summary>The text under the tutorial's lane-change arrow (a key of the default localization file).</summary>
        const string kLaneHint = "MoveTooltip";

        const string kGameStartAudio = "RaceStart";
        const string kGameOverAudio = "GameOver";

        public static void Build()
        {
            GameDataManager gameData = Assets.GameData;
            // The first scene where it is the menu: GameSceneManager needs the TimeManager as it wakes (a later copy
            // removes itself).
            if (!Boot.HasMenuScene)
                Make.Object("TimeManager", null, typeof(TimeManager));

            Make.Object("GameDataLoader", null, typeof(GameDataLoader)).GetComponent<GameDataLoader>()
                .Set("m_GameData", gameData)
                .Set("m_SpawnPools", true);

            TvParts.NewEventSystem();
            Make.Object("CarMeshPool", null, typeof(CarMeshPool));

            GameObject camera = CameraRig();
            Autobahn autobahn = Road(camera);
            if (!Boot.HasMenuScene)
                MainMenuParts.AddToGame(autobahn, camera.transform.parent.gameObject);

            Make.Object("GameSceneManager", null, typeof(Solvaro.SceneManager), typeof(GameSceneManager)).GetComponent<GameSceneManager>()
                .Set("m_GameData", gameData)
                .Set("m_Autobahn", autobahn)
                .Set("m_StartLane", kStartLane)
                .Set("m_TutorialStartLane", kTutorialStartLane)
                .Set("m_TriggerStart", Boot.HasMenuScene)
                .Set("m_StartPosition", kStartPosition)
                // Where MainMenu starts the run, the car plays the start sound (PlayerCar.PlayStartRaceSound).
                .Set("m_GameStartAudio", Boot.HasMenuScene ? kGameStartAudio : null);

            Hud();
            PowerUpParts.AddToGame(autobahn);
            AchievementParts.AddToGame();
            GameOver();
            TvParts.AddToGame();
            ToolParts.AddFpsCounter();
            PauseAndVideoParts.AddToGame();
        }

        /// <summary>The rig the cars' camera code moves (CrashCamController and CircleTarget on it), with the camera.</summary>
        static GameObject CameraRig()
        {
            GameObject rig = Make.Object("CameraRig", null, typeof(GameCamera), typeof(CrashCamController), typeof(CircleTarget));
            rig.transform.position = new Vector3(0f, kCameraHeight, PlayerCar.msDefaultCameraDistance);
            rig.transform.rotation = Quaternion.Euler(33f, 0f, 0f);
            GameObject camera = Make.Object("MainCamera", rig.transform, typeof(Camera), typeof(AudioListener), typeof(CameraRotate));
            camera.tag = "MainCamera";
            return camera;
        }

        /// <summary>
        /// The Autobahn: road part prefabs, the coin as its collectable, the camera, and the terrain part whose part
        /// list lays out the road (with no world tiles, the Autobahn follows a terrain part).
        /// </summary>
        static Autobahn Road(GameObject camera)
        {
            GameObject terrain = Make.Object("Terrain", null, typeof(TerrainPart));
            GameObject parts = Make.Object("Parts", terrain.transform);
            Vector3 end = Vector3.zero;
            float heading = 0f;
            int n = 0;
            foreach (var run in kRoadRound)
            {
                for (int i = 0; i < run.straights; i++, n++)
                {
                    Make.Object("Part" + n.ToString("D2"), parts.transform, typeof(AutobahnPartInfo));
                    end += Quaternion.Euler(0f, heading, 0f) * new Vector3(0f, 0f, 15f);
                }
                AutobahnPartInfo curve = Make.Object("Part" + (n++).ToString("D2"), parts.transform, typeof(AutobahnPartInfo)).GetComponent<AutobahnPartInfo>();
                curve.curved = true;
                curve.curveDegree = run.curveDegree;
                curve.length = run.curveLength;
                curve.rot = kCurvePieceTurn;
                float radius = run.curveLength * 180f / (Mathf.PI * run.curveDegree);
                end += Quaternion.Euler(0f, heading, 0f) * new Vector3((1f - Mathf.Cos(run.curveDegree * Mathf.Deg2Rad)) * radius, 0f, Mathf.Sin(run.curveDegree * Mathf.Deg2Rad) * radius);
                heading += run.curveDegree;
            }
            Transform final = Make.Object("Final", terrain.transform).transform;
            final.localPosition = end;
            final.localRotation = Quaternion.Euler(0f, heading, 0f);
            terrain.GetComponent<TerrainPart>()
                .Set("parts", parts)
                .Set("finalTransform", final)
                .Set("trees", Make.Object("Trees", terrain.transform).transform)
                .Set("terrain", Make.Object("Tiles", terrain.transform).transform);

            Autobahn autobahn = Make.Object("Autobahn", null, typeof(Autobahn)).GetComponent<Autobahn>();
            autobahn.partBase = RunAssets.RoadParts["RoadBase"];
            autobahn.partOpen = RunAssets.RoadParts["RoadOpen"];
            autobahn.partOpenToBase = RunAssets.RoadParts["RoadOpenToBase"];
            autobahn.partBaseToOpen = RunAssets.RoadParts["RoadBaseToOpen"];
            autobahn.partCurve15 = RunAssets.RoadParts["RoadCurve"];
            autobahn.partBaseStretched = RunAssets.RoadParts["RoadBaseStretched"];
            autobahn.terrainPart = terrain.GetComponent<TerrainPart>();
            autobahn.collectables = new List<Collectable> { RunAssets.Coin };
            autobahn.cameraObj = camera;
            return autobahn;
        }

        /// <summary>
        /// The HUD: coins, damage and multiplier (shown once the car scores), the pause, action and dynamite buttons,
        /// the rocket panel, the hit list (crashed cars by type), the lane-change tooltip and the post-crash flash.
        /// </summary>
        static void Hud()
        {
            GameObject hud = Make.Ui("HUD", null, typeof(CanvasGroup), typeof(PlayerHUD_uGUI));
            GameObject inGame = Make.Ui("InGame", hud.transform);
            Text coins = Label("Coins", inGame.transform, "0");
            Text damage = Label("Damage", inGame.transform, "0");
            Text multiplicator = Label("Multiplicator", inGame.transform, "1.00");
            Image multiplicatorFill = Make.Ui("MultiplicatorFill", inGame.transform, typeof(Image)).GetComponent<Image>();
            GameObject rockets = Make.Ui("RocketPanel", inGame.transform);
            Text rocketsText = Label("Rockets", rockets.transform, "");
            rockets.SetActive(false);
            inGame.SetActive(false);

            PlayerHUD_uGUI player = hud.GetComponent<PlayerHUD_uGUI>();
            GameObject pause = NewButton("PauseButton", hud.transform, "II", player.OnPauseButtonClicked);
            GameObject action = NewButton("ActionButton", hud.transform, "Action", player.OnActionButtonClicked);
            action.SetActive(false);
            GameObject dynamite = NewButton("DynamiteButton", hud.transform, "TNT", player.OnDynamiteButtonClicked);
            Text dynamiteCount = Label("Count", dynamite.transform, "0");
            dynamite.SetActive(false);
            player.actionButton = action;
            player.dynamiteButton = dynamite;
            player.pauseButton = pause;
            player.playerHUDCanvasGroup = hud.GetComponent<CanvasGroup>();
            player.playerHUDInGame = inGame;
            player.multiplicatorLabel = multiplicator;
            player.multiplicatorThing = multiplicatorFill;
            player.coinsLabel = coins;
            player.dynamiteLabel = dynamiteCount;
            player.scoreLabel = damage;
            player.rocketPanel = rockets;
            player.rocketPanelText = rocketsText;
            SettingsAndNetworkParts.AddToHud(hud.transform, player);

            GameObject hitList = Make.Ui("HitList", hud.transform, typeof(CanvasGroup), typeof(HitList));
            HitList list = hitList.GetComponent<HitList>();
            list.hitListPanel = hitList;
            list.hitListPanelCanvasGroup = hitList.GetComponent<CanvasGroup>();
            list.hitListItem = RunAssets.HitListItem;
            list.rows = new[] { Make.Ui("Row0", hitList.transform), Make.Ui("Row1", hitList.transform), Make.Ui("Row2", hitList.transform) };
            list.UI_Cars = RunAssets.CarIcons;

            GameObject tooltip = Make.Ui("Tooltip", hud.transform, typeof(Tooltip));
            Tooltip tip = tooltip.GetComponent<Tooltip>();
            tip.tooltiptext = Label("Text", tooltip.transform, "");
            GameObject arrow = Make.Ui("SwitchLaneArrow", tooltip.transform, typeof(Image), typeof(Animator));
            Make.Ui("Hint", arrow.transform, typeof(Text), typeof(LocalizedText)).GetComponent<LocalizedText>().Set("m_StringKey", kLaneHint);
            tip.switchLaneArrow = arrow.GetComponent<Image>();

            GameObject postCrash = Make.Ui("PostCrashUI", hud.transform, typeof(CanvasGroup), typeof(PostCrashUI));
            postCrash.GetComponent<CanvasGroup>().alpha = 0f;
            Make.Ui("Flash", postCrash.transform, typeof(Image));
        }

        /// <summary>
        /// The game-over menu and its canvas (own root, so the HUD's canvas group does not block it): queued
        /// achievements, then the content with the coins earned, the damage (game info panel) and the play-again,
        /// back and achievements buttons.
        /// </summary>
        static void GameOver()
        {
            GameObject menu = Make.Ui("GameOverMenu", null, typeof(GameOverMenu));
            GameObject canvas = Make.Ui("GameOverCanvas", menu.transform, typeof(CanvasGroup), typeof(Animator), typeof(GameOverCanvas));
            GameOverCanvas over = canvas.GetComponent<GameOverCanvas>();

            GameObject blackOut = Make.Ui("BlackOut", canvas.transform, typeof(Image), typeof(BlackOutImage));
            blackOut.SetActive(false);

            GameObject achievement = Make.Ui("Achievement", canvas.transform, typeof(Animator), typeof(AchievementPanel));
            AchievementPanel panel = achievement.GetComponent<AchievementPanel>();
            panel.titleLabel1 = Make.Ui("Title1", achievement.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            panel.titleLabel2 = Make.Ui("Title2", achievement.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            panel.iconImage = Make.Ui("Icon", achievement.transform, typeof(Image)).GetComponent<Image>();
            panel.coinsLabel = Label("Coins", achievement.transform, "0");
            panel.coinAfterTextLabel = Make.Ui("CoinIcon", achievement.transform, typeof(Image)).GetComponent<Image>();
            panel.defaultIcon = Picture("Badge");
            panel.dynamiteSprite = Picture("Dynamite");
            panel.treasureChestSprite = Picture("TreasureChest");
            panel.coinSprite = Picture("Coin");
            achievement.SetActive(false);

            GameObject tap = Make.Ui("TapToContinue", canvas.transform, typeof(Text), typeof(LocalizedText));
            tap.GetComponent<LocalizedText>().Set("m_StringKey", "Continue");
            tap.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(over.Tap);
            tap.SetActive(false);

            GameObject content = Make.Ui("Content", canvas.transform, typeof(CanvasGroup));
            GameObject info = Make.Ui("GameInfoPanel", content.transform, typeof(CanvasGroup), typeof(GameInfoPanel));
            GameInfoPanel infoPanel = info.GetComponent<GameInfoPanel>();
            infoPanel.damageCausedLabel = Label("DamageCaused", info.transform, "");
            infoPanel.damageTotalLabel = Label("DamageTotal", info.transform, "");
            Text coinsEarned = Label("CoinsEarned", content.transform, "0");
            GameObject kamcord = Make.Ui("VideoPanel", content.transform);
            Image kamcordImage = Make.Ui("Image", kamcord.transform, typeof(Image)).GetComponent<Image>();
            GameObject spacing = Make.Ui("Spacing", content.transform);
            GameObject bottom = Make.Ui("Bottom", content.transform, typeof(Animator));
            GameObject play = NewButton("PlayAgainButton", bottom.transform, "Play", over.PlayBtnClick);
            NewButton("BackButton", bottom.transform, "Back", over.BackBtnClick);
            GameObject me = NewButton("MeButton", bottom.transform, "Me", over.MeBtnClick);
            // Its handler opens MainMenu's achievements: off where the menu scene is the menu.
            me.SetActive(!Boot.HasMenuScene);
            content.SetActive(false);

            over.blackOutFinal = blackOut;
            over.panelBottom = bottom;
            over.tapToContinue = tap;
            over.achievementPanel = panel;
            over.contentPanel = content.GetComponent<CanvasGroup>();
            over.gameInfoPanel = infoPanel;
            over.kamcordPanel = kamcord.GetComponent<RectTransform>();
            over.kamcordImage = kamcordImage;
            over.spacingPanel = spacing.GetComponent<RectTransform>();
            over.stampSound = Sound("StampSound", canvas.transform);
            over.coinSound = Sound("CoinSound", canvas.transform);
            over.meButton = me.GetComponent<Image>();
            over.meDefaultSprite = Picture("Me");
            over.meKamcordSprite = Picture("MeVideo");
            over.CoinsEarned = coinsEarned;
            // Time stays locked after game over, so the screen's animators run on unscaled time.
            foreach (GameObject animated in new[] { canvas, achievement, bottom })
                animated.GetComponent<Animator>().updateMode = AnimatorUpdateMode.UnscaledTime;
            GameOverAnimations.Add(over);
            canvas.SetActive(false);

            GameOverMenu gameOver = menu.GetComponent<GameOverMenu>();
            gameOver.canvas = over;
            gameOver.audioId = kGameOverAudio;
            gameOver.firstSelectedButton = play;
        }

        static Text Label(string name, Transform parent, string text)
        {
            Text label = Make.Ui(name, parent, typeof(Text)).GetComponent<Text>();
            label.Set("m_Text", text);
            return label;
        }

        /// <summary>A button (image, button, caption) whose click calls the handler, as its On Click list would.</summary>
        static GameObject NewButton(string name, Transform parent, string caption, UnityAction onClick)
        {
            GameObject button = Make.Ui(name, parent, typeof(Image), typeof(UnityEngine.UI.Button));
            button.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(onClick);
            Label("Caption", button.transform, caption);
            return button;
        }

        static AudioSource Sound(string name, Transform parent)
        {
            AudioSource source = Make.Object(name, parent, typeof(AudioSource)).GetComponent<AudioSource>();
            source.playOnAwake = false;
            return source;
        }

        static Sprite Picture(string name)
        {
            Sprite sprite = UnityEngine.Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
