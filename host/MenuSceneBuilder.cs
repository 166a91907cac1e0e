using System;
using UniRx;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The menu scene: the game data loader, MenuSceneManager, the event system, the cameras, the screen manager with
    /// its panels ("MainMenu", "CarMenu") and the car menu's platform, tabs, unlock panels and buttons.
    /// </summary>
    public static class MenuSceneBuilder
    {
        /// <summary>Sound ids the car menu plays (AudioController).</summary>
        const string kSelectCarAudio = "SelectCar";
        const string kSelectItemAudio = "SelectItem";
        const string kSelectTabAudio = "SelectTab";
        const string kUnlockCarAudio = "UnlockCar";
        const string kUnlockColorAudio = "UnlockColor";
        const string kUnlockWheelAudio = "UnlockWheel";
        const string kUnlockPowerUpAudio = "UnlockPowerUp";
        const string kUnlockFailedAudio = "UnlockFailed";

        const int kItemsPerPage = 4;
        const int kPlatformLayer = 8;

        public static void Build()
        {
            Make.Object("GameDataLoader", null, typeof(GameDataLoader)).GetComponent<GameDataLoader>()
                .Set("m_GameData", Assets.GameData)
                .Set("m_SpawnPools", true);
            Make.Object("MenuSceneManager", null, typeof(Solvaro.SceneManager), typeof(MenuSceneManager)).GetComponent<MenuSceneManager>()
                .Set("menuMixer", new AudioMixerSnapshot { name = "Menu" });
            EventSystem events = TvParts.NewEventSystem();

            // The UI camera: orthographic over the 1920 x 1080 canvas in front of it.
            Camera uiCamera = Make.Object("MenuCamera", null, typeof(Camera), typeof(AudioListener)).GetComponent<Camera>();
            uiCamera.tag = "MainCamera";
            uiCamera.orthographic = true;
            uiCamera.orthographicSize = Screen.height * 0.5f;
            uiCamera.transform.position = new Vector3(0f, 0f, -100f);

            CarPlatform platform = NewPlatform();

            GameObject canvas = Make.Ui("Canvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            // Added before the panels, so it closes them all before they wake; MenuSceneManager opens the first.
            ScreenManager screens = canvas.AddComponent<ScreenManager>();

            GameObject mainMenu = Make.Ui("MainMenu", canvas.transform, typeof(Animator));
            NewLabel("Title", mainMenu.transform, "Main menu");
            NewBalance(mainMenu.transform);
            NewButton("GarageButton", mainMenu.transform, "Garage").onClick.AddListener(() => screens.OpenPanel("CarMenu"));

            CarMenu(canvas.transform, platform, uiCamera);
            AchievementParts.AddToMenu(mainMenu.transform);
            ToolParts.AddFpsCounter();
            SettingsAndNetworkParts.AddToMenu(canvas.transform, mainMenu.transform);
            TvParts.AddToMainScreen(mainMenu.transform, events);
        }

        /// <summary>
        /// The car menu panel: CarPlatformController (the car on the platform) and CarMenuScreen, which puts
        /// GameDataManager.SelectedCar there and joins the tabs, panels and buttons to it.
        /// </summary>
        static void CarMenu(Transform canvas, CarPlatform platform, Camera uiCamera)
        {
            GameObject carMenu = Make.Ui("CarMenu", canvas, typeof(Animator), typeof(CarPlatformController), typeof(CarMenuScreen), typeof(BackKeyToMenuScreenHandler));
            CarPlatformController controller = carMenu.GetComponent<CarPlatformController>()
                .Set("platform", platform)
                .Set("selectCarAudioId", kSelectCarAudio);
            BackKeyToMenuScreenHandler back = carMenu.GetComponent<BackKeyToMenuScreenHandler>().Set("backToWhatever", true);

            RectTransform view = (RectTransform)Make.Ui("PlatformView", carMenu.transform).transform;
            view.sizeDelta = new Vector2(1000f, 600f);
            view.anchoredPosition = new Vector2(0f, 100f);
            platform.Set("screenTransform", view).Set("screenCamera", uiCamera);

            NewBalance(carMenu.transform);
            NewButton("BackButton", carMenu.transform, "Back").onClick.AddListener(back.ButtonCallBack);
            NewButton("PrevCarButton", carMenu.transform, "<").onClick.AddListener(controller.SelectPrevCar);
            NewButton("NextCarButton", carMenu.transform, ">").onClick.AddListener(controller.SelectNextCar);

            // The configuration tabs, each showing its unlock panel.
            GameObject config = Make.Ui("CarConfig", carMenu.transform, typeof(TabController));
            TabController tabs = config.GetComponent<TabController>().Set("selectPageAudioId", kSelectTabAudio);
            UnlockPanel colors = NewUnlockPanel("ColorPanel", "Color", config.transform, typeof(UnlockPanelItemMaterial));
            UnlockPanel wheels = NewUnlockPanel("WheelPanel", "Wheel", config.transform, typeof(UnlockPanelItemWheel));
            wheels.gameObject.AddComponent<UnlockPanelWheels>();
            UnlockPanel powerUps = NewUnlockPanel("PowerUpPanel", "PowerUp", config.transform, typeof(UnlockPanelItemPowerUp));
            Button colorTab = NewTab("ColorTab", "Paint", tabs, colors);
            Button wheelTab = NewTab("WheelTab", "Wheels", tabs, wheels);
            Button powerUpTab = NewTab("PowerUpTab", "Power-ups", tabs, powerUps);
            tabs.Set("defaultPage", colorTab.GetComponent<TabPage>());

            GameObject footer = Make.Ui("Footer", carMenu.transform);
            Button play = NewButton("PlayButton", footer.transform, "Play");
            // Shown instead of the footer while the car on show is locked.
            GameObject footerPurchase = Make.Ui("FooterPurchase", carMenu.transform);
            footerPurchase.SetActive(false);
            PricePanel carPrice = NewPricePanel("UnlockButton", footerPurchase.transform);
            Button cancel = NewButton("CancelButton", footerPurchase.transform, "Cancel");

            carMenu.GetComponent<CarMenuScreen>()
                .Set("colorPanel", colors)
                .Set("wheelPanel", wheels)
                .Set("powerUpPanel", powerUps)
                .Set("carPlatform", controller)
                .Set("carPrice", carPrice)
                .Set("carConfigPanel", tabs)
                .Set("footer", footer)
                .Set("footerPurchase", footerPurchase)
                .Set("playButton", play)
                .Set("unlockCancelButton", cancel)
                .Set("unlockCarAudio", kUnlockCarAudio)
                .Set("unlockColorAudio", kUnlockColorAudio)
                .Set("unlockWheelAudio", kUnlockWheelAudio)
                .Set("unlockPowerUpAudio", kUnlockPowerUpAudio)
                .Set("unlockFailedAudio", kUnlockFailedAudio)
                .Set("PowerUpSelection", powerUpTab)
                .Set("ColorSelection", colorTab)
                .Set("WheelSelection", wheelTab);
        }

        /// <summary>
        /// The turntable the chosen car stands on (inactive until the car menu opens it): the platform sprite and its
        /// camera, the models camera with its lighting, and the anchor the car model is put under.
        /// </summary>
        static CarPlatform NewPlatform()
        {
            GameObject root = Make.Object("CarPlatform", null, typeof(Animator), typeof(CarPlatform));
            root.transform.position = new Vector3(0f, -500f, 0f);
            root.SetActive(false);

            Camera spriteCamera = Make.Object("SpriteCamera", root.transform, typeof(Camera)).GetComponent<Camera>();
            SpriteRenderer sprite = Make.Object("Sprite", root.transform, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
            sprite.sprite = Sprite.Create(new Texture2D(512, 256), new Rect(0f, 0f, 512f, 256f), new Vector2(0.5f, 0.5f));
            sprite.sprite.name = "Platform";
            sprite.transform.localPosition = new Vector3(0f, -1f, 10f);

            Light light = Make.Object("Light", root.transform, typeof(Light)).GetComponent<Light>();
            Camera modelsCamera = Make.Object("ModelsCamera", root.transform, typeof(Camera), typeof(CameraLighting)).GetComponent<Camera>();
            modelsCamera.transform.localPosition = new Vector3(0f, 2f, -8f);
            modelsCamera.cullingMask = 1 << kPlatformLayer;
            modelsCamera.GetComponent<CameraLighting>().light = light;

            Transform models = Make.Object("Models", root.transform).transform;
            Transform anchor = Make.Object("Anchor", models).transform;
            anchor.gameObject.layer = kPlatformLayer;

            return root.GetComponent<CarPlatform>()
                .Set("spriteCamera", spriteCamera)
                .Set("sprite", sprite)
                .Set("modelsCamera", modelsCamera)
                .Set("modelsTransform", models)
                .Set("modelsAnchor", anchor)
                .Set("minRotationSpeed", 20f)
                .Set("rotationSpeed", 20f)
                .Set("rotationDeceleration", 90f)
                .Set("speedUpAnimator", root.GetComponent<Animator>());
        }

        /// <summary>
        /// One unlock panel: its grid with the first item slot (UnlockPanel clones the rest), the page buttons and the
        /// price panel that unlocks the selected item. Each slot names itself after its item (ItemNameplate).
        /// </summary>
        static UnlockPanel NewUnlockPanel(string name, string prefix, Transform parent, Type itemKind)
        {
            GameObject go = Make.Ui(name, parent);
            GameObject grid = Make.Ui("Grid", go.transform);
            UnlockPanel panel = go.AddComponent<UnlockPanel>();

            GameObject slot = Make.Ui(prefix + "Item", grid.transform, typeof(Image), typeof(Button), typeof(UnlockPanelItem), itemKind, typeof(ItemNameplate));
            UnlockPanelItem item = slot.GetComponent<UnlockPanelItem>().Set("panel", panel);
            slot.GetComponent<Button>().onClick.AddListener(item.MakeActive);
            slot.GetComponent<ItemNameplate>().Set("slot", item).Set("label", NewLabel("Name", slot.transform, ""));
            GameObject locked = Make.Ui("Locked", slot.transform, typeof(Image));
            NewLabel("Label", locked.transform, "Locked");
            switch (slot.GetComponent(itemKind))
            {
                case UnlockPanelItemMaterial paint:
                    paint.Set("primaryImage", NewImage("Primary", slot.transform))
                        .Set("secondaryImage", NewImage("Secondary", slot.transform))
                        .Set("primaryBackground", NewImage("PrimaryBackground", slot.transform))
                        .Set("secondaryBackground", NewImage("SecondaryBackground", slot.transform))
                        .Set("backgroundAlpha", 0.5f)
                        .Set("locked", locked);
                    break;
                case UnlockPanelItemWheel wheel:
                    wheel.Set("icon", NewImage("Icon", slot.transform)).Set("locked", locked);
                    break;
                case UnlockPanelItemPowerUp powerUp:
                    Sprite none = Sprite.Create(new Texture2D(128, 128), new Rect(0f, 0f, 128f, 128f), new Vector2(0.5f, 0.5f));
                    none.name = "NoPowerUp";
                    powerUp.Set("icon", NewImage("Icon", slot.transform)).Set("locked", locked).Set("emptyIcon", none);
                    break;
            }

            return panel.Set("grid", (RectTransform)grid.transform)
                .Set("firstItem", item)
                .Set("pricePanel", NewPricePanel(prefix + "UnlockButton", go.transform))
                .Set("buttonLeft", NewButton(prefix + "PagePrev", go.transform, "<"))
                .Set("buttonRight", NewButton(prefix + "PageNext", go.transform, ">"))
                .Set("selectItemAudioId", kSelectItemAudio)
                .Set("itemsPerPage", kItemsPerPage)
                .Set("multiPageIndicator", ToolParts.NewPageDots(go.transform));
        }

        static Button NewTab(string name, string label, TabController tabs, UnlockPanel page)
        {
            Button button = NewButton(name, tabs.transform, label);
            button.gameObject.AddComponent<TabPage>()
                .Set("controller", tabs)
                .Set("icon", NewImage("Icon", button.transform))
                .Set("page", page.gameObject);
            return button;
        }

        /// <summary>A price panel: the button the player taps to unlock, its price label and the relayed click event.</summary>
        static PricePanel NewPricePanel(string name, Transform parent)
        {
            GameObject go = Make.Ui(name, parent, typeof(Image), typeof(Button), typeof(PricePanel));
            return go.GetComponent<PricePanel>()
                .Set("m_Text", NewLabel("Price", go.transform, ""))
                .Set("m_Button", go.GetComponent<Button>())
                .Set("m_OnClick", new Button.ButtonClickedEvent());
        }

        /// <summary>The coin balance label.</summary>
        static void NewBalance(Transform parent)
        {
            NewLabel("Coins", parent, "").gameObject.AddComponent<PlayerBalanceLabel>().key = "Coins";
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

        static Image NewImage(string name, Transform parent)
        {
            return Make.Ui(name, parent, typeof(Image)).GetComponent<Image>();
        }
    }

    /// <summary>
    /// The host's stand-in for a garage slot's artwork (a paint swatch or an icon, blank here): the slot takes its
    /// item's key as its name, so `tap KEY` finds it, and shows the key on a label. The empty power-up is "NoPowerUp".
    /// The panel draws its selected slot enlarged (scale 1.2, the others 0.9); the label marks that one "(selected)".
    /// </summary>
    public class ItemNameplate : MonoBehaviour
    {
        public UnlockPanelItem slot;
        public Text label;

        void Start()
        {
            slot.item.Where(item => item != null).Subscribe(item => name = string.IsNullOrEmpty(item.key) ? "NoPowerUp" : item.key).AddTo(this);
        }

        void LateUpdate()
        {
            label.text = transform.localScale.x > 1f ? name + " (selected)" : name;
        }
    }
}
