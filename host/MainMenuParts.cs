using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
    /// <summary>
    /// The Game scene's menu in the form of the game data with no menu scene (Boot.HasMenuScene false): MainMenu with
    /// its MainMenuObject anchor. Beside the road: the spot the menu car stands on (SpawnPos) with the path it drives
    /// onto the road, the 3D colour buttons, the dynamite box with its crate and label, the best-crash label; the car
    /// park with a ParkingSpace per player car; the store with its StoreItems; the camera rig's paths between the
    /// default, garage and shop views and onto the road. On the screen: the menu's groups (main, garage, shop and their
    /// items) with their buttons joined to MainMenu's handlers, the coin and dynamite counts, and the achievements
    /// list (AchievementParts). Blank art: objects a player looks at carry a label that names them.
    /// </summary>
    public static class MainMenuParts
    {
        // ---- plain data ----

        /// <summary>Where the menu car stands (before the river, WaterParts), and the points it drives through onto lane 3 of the road's start.</summary>
        static readonly Vector3 kSpawn = new Vector3(30f, 0f, -20f);
        static readonly Vector3[] kStartPath = { new Vector3(30f, 0f, -20f), new Vector3(20f, 0f, -10f), new Vector3(12.15f, 0f, 0f) };
        /// <summary>The rotation of a car facing down the road (a car's front is local -z).</summary>
        static readonly Quaternion kAlongRoad = Quaternion.Euler(0f, 180f, 0f);

        /// <summary>The camera views (position, rotation): default, garage, shop, and behind the car on the road.</summary>
        static readonly (Vector3 position, Vector3 euler) kDefaultView = (new Vector3(30f, 6f, -34f), new Vector3(20f, 0f, 0f));
        static readonly (Vector3 position, Vector3 euler) kGarageView = (new Vector3(95f, 45f, -35f), new Vector3(50f, 0f, 0f));
        static readonly (Vector3 position, Vector3 euler) kShopView = (new Vector3(30f, 6f, -74f), new Vector3(20f, 0f, 0f));
        static readonly (Vector3 position, Vector3 euler) kRoadView = (new Vector3(12.15f, 5f, -8.5f), new Vector3(33f, 0f, 0f));
        /// <summary>Seconds the camera takes from one view to the next.</summary>
        const float kCameraMoveSeconds = 1.5f;

        /// <summary>The colour buttons left and right of the car, the dynamite box behind it.</summary>
        static readonly Vector3 kColourDown = new Vector3(23f, 0f, -20f);
        static readonly Vector3 kColourUp = new Vector3(37f, 0f, -20f);
        static readonly Vector3 kDynamiteBox = new Vector3(30f, 0f, -8f);
        static readonly Vector3 kBestScore = new Vector3(30f, 3f, -14f);

        /// <summary>The car park: the first space, and the step to the next (in car order); the padlock over it.</summary>
        static readonly Vector3 kFirstSpace = new Vector3(60f, 0f, 0f);
        static readonly Vector3 kSpaceStep = new Vector3(10f, 0f, 0f);
        static readonly Vector3 kPadlock = new Vector3(95f, 3f, 0f);

        /// <summary>The store: the first item and the step to the next; the item selected first for key input.</summary>
        static readonly Vector3 kFirstStoreItem = new Vector3(24f, 0f, -60f);
        static readonly Vector3 kStoreItemStep = new Vector3(4f, 0f, 0f);
        const string kValuePack = "coins.large";

        /// <summary>Coins a stick of dynamite costs in the menu, and how long the buttons take to slide.</summary>
        const int kDynamiteCosts = 50;
        const float kButtonsAnimTime = 0.3f;
        /// <summary>The crate over a test-drive car takes this long to open.</summary>
        const float kCrateOpenSeconds = 0.7f;

        static GameObject msCrate;
        static readonly Dictionary<string, GameObject> msParkedCars = new Dictionary<string, GameObject>();

        // ---- the scene's parts ----

        public static void AddToGame(Autobahn autobahn, GameObject cameraRig)
        {
            BuildPrefabs();
            cameraRig.AddComponent<SplineInterpolator>();
            SplineController camera = cameraRig.AddComponent<SplineController>();
            camera.AutoStart = false;
            camera.Duration = kCameraMoveSeconds;
            Place(cameraRig.transform, kDefaultView);

            // The anchor first: MainMenu finds it as it wakes.
            GameObject anchor = Make.Object("MainMenuObject", null, typeof(AnchoredObject), typeof(MainMenuObject));
            MainMenuObject world = anchor.GetComponent<MainMenuObject>();
            world.autobahn = autobahn;
            world.spawnPos = Make.Object("SpawnPos", anchor.transform, typeof(SpawnPos)).GetComponent<SpawnPos>();
            world.spawnPos.transform.position = kSpawn;
            world.spawnPos.startPath = world.spawnPos.startPathCrate = Path("StartPath", anchor.transform, kStartPath.Select(p => (p, kAlongRoad)).ToArray());
            world.cameraPathCarPark = Path("CarParkPath", anchor.transform, View(kDefaultView), View(kGarageView));
            world.cameraPathStore = Path("StorePath", anchor.transform, View(kGarageView), View(kShopView));
            world.cameraPathStart = Path("RoadPath", anchor.transform, View(kDefaultView), View(kRoadView));
            world.carDownBtn = WorldLabel("ColourDownButton", anchor.transform, kColourDown, "<").transform;
            world.carUpBtn = WorldLabel("ColourUpButton", anchor.transform, kColourUp, ">").transform;
            world.tapToRaceText = WorldLabel("TapToRace", anchor.transform, kSpawn + Vector3.up * 4f, "Tap to race").transform;
            world.bestScoreLabel = Make.Object("BestScore", anchor.transform, typeof(EasyFontTextMesh)).GetComponent<EasyFontTextMesh>();
            world.bestScoreLabel.transform.position = kBestScore;
            world.tntCrate = WorldLabel("TntCrate", anchor.transform, kDynamiteBox, "TNT");
            world.buyDynamiteButton = Make.Object("DynamiteBox", world.tntCrate.transform, typeof(Checkbox)).GetComponent<Checkbox>();
            world.buyDynamiteLabel = WorldLabel("BuyDynamite", world.tntCrate.transform, kDynamiteBox + Vector3.up * 2f, "Buy dynamite");

            Make.Object("AudioVolumeController", null, typeof(AudioVolumeController));
            GameObject canvas = Make.Ui("MenuCanvas");
            ((RectTransform)canvas.transform).sizeDelta = new Vector2(Screen.width, Screen.height);
            MainMenu menu = Make.Object("MainMenu", null, typeof(MainMenu)).GetComponent<MainMenu>();
            menu.canvas = canvas;
            menu.defaultPlayerCarPrefab = Assets.GameData.PlayerCars.GetPrefabs()[0];
            menu.dynamiteCosts = kDynamiteCosts;
            menu.mButtonsAnimTime = kButtonsAnimTime;
            menu.CrateForTestDrivePrefab = msCrate;

            UIPresenter counts = canvas.AddComponent<UIPresenter>();
            counts.CoinDisplay = Label("Coins", canvas.transform, "");
            menu.SoundButton = SettingsAndNetworkParts.NewSoundToggle("SoundButton", canvas.transform);
            menu.BuyDynamiteButton = NewButton("BuyDynamiteButton", canvas.transform, "Buy", menu.BuyDynamite).gameObject;
            menu.BuyDynamiteButton.AddComponent<AlignWithWorldTransform>();
            counts.DynamiteDisplay = Label("DynamiteLabel", menu.BuyDynamiteButton.transform, "");
            menu.DynamiteLabel = (RectTransform)counts.DynamiteDisplay.transform;
            menu.ShopHint = Label("ShopHint", canvas.transform, "More coins in the shop").gameObject;

            menu.MainMenuGroup = Make.Ui("MainGroup", canvas.transform);
            menu.GoButton = NewButton("GoButton", menu.MainMenuGroup.transform, "Race", menu.startPressed).gameObject;
            NewButton("GarageButton", menu.MainMenuGroup.transform, "Garage", menu.moveToGarage);
            AchievementParts.AddToMainMenu(menu, menu.MainMenuGroup.transform, cameraRig.GetComponentInChildren<Camera>());

            menu.GarageMenuGroup = Make.Ui("GarageGroup", canvas.transform);
            NewButton("GarageBackButton", menu.GarageMenuGroup.transform, "Back", menu.moveToDefault);
            NewButton("ShopButton", menu.GarageMenuGroup.transform, "Shop", menu.moveToShop);
            menu.BuyStartButton = BuyOrStart("BuyStartButton", menu.GarageMenuGroup.transform, menu.buyOrStartPressed);
            // The TV's garage and shop groups (MainMenu shows them instead on a device with key input).
            menu.ATVGarageMenuGroup = Make.Ui("ATVGarageGroup", canvas.transform);
            menu.ATVGarageMenuGroup.SetActive(false);
            menu.BuyStartButtonATV = BuyOrStart("BuyStartButtonATV", menu.ATVGarageMenuGroup.transform, menu.buyOrStartPressed);
            menu.GarageMenuItemsGroup = Make.Ui("GarageItems", canvas.transform, typeof(CarParkElementsManager));
            Sprite uncheckedMark = Picture("Unchecked"), checkedMark = Picture("Checked");
            menu.GarageMenuItemsGroup.GetComponent<CarParkElementsManager>().Set("m_Checked", checkedMark).Set("m_Unchecked", uncheckedMark);

            menu.ShopMenuGroup = Make.Ui("ShopGroup", canvas.transform);
            NewButton("ShopBackButton", menu.ShopMenuGroup.transform, "Back", menu.moveToGarage);
            menu.OffersButton = NewButton("OffersButton", menu.ShopMenuGroup.transform, "Offers", menu.offerPressed).gameObject;
            menu.ATVShopMenuGroup = Make.Ui("ATVShopGroup", canvas.transform);
            menu.ATVShopMenuGroup.SetActive(false);
            menu.ShopMenuItemsGroup = Make.Ui("ShopItems", canvas.transform, typeof(ShopElementsManager));
            // Off until MainMenu shows the view they belong to.
            foreach (GameObject group in new[] { menu.GarageMenuGroup, menu.GarageMenuItemsGroup, menu.ShopMenuGroup, menu.ShopMenuItemsGroup })
                group.SetActive(false);

            // The car park: a space per player car, in car order, each with its parked car, lock and button.
            world.carPark = Make.Object("CarPark", anchor.transform);
            PlayerCar[] cars = Assets.GameData.PlayerCars.GetPrefabs();
            for (int i = 0; i < cars.Length; i++)
            {
                ParkingSpace space = Make.Object(cars[i].modelName, world.carPark.transform, typeof(ParkingSpace)).GetComponent<ParkingSpace>();
                space.transform.position = kFirstSpace + kSpaceStep * i;
                space.carPrefab = cars[i];
                space.carMeshPrefab = msParkedCars[cars[i].modelName];
                space.checkbox = Make.Object("Checkbox", space.transform, typeof(Checkbox));
                space.padlock = WorldLabel("Padlock", space.transform, space.transform.position + Vector3.up * 3f, "Locked");
                space.btn = NewButton(cars[i].modelName + "Space", menu.GarageMenuItemsGroup.transform, cars[i].modelName, null);
                space.btn.image.sprite = uncheckedMark;
                space.btn.onClick.AddListener(() => menu.PSpacePressed(space, true));
                space.btn.gameObject.AddComponent<PictureLabel>().Set("image", space.btn.image).Set("label", Label("Mark", space.btn.transform, ""));
            }
            world.padLock = Make.Object("Padlock", world.carPark.transform, typeof(Rotating)).GetComponent<Rotating>();
            world.padLock.transform.position = kPadlock;

            // The store: an item per store listing, its meshes shown only in the shop view; a button for each.
            world.store = Make.Object("Store", anchor.transform);
            var listings = StoreParts.kListings;
            for (int i = 0; i < listings.Length; i++)
            {
                StoreItem item = Make.Object(listings[i].itemId, world.store.transform, typeof(StoreItem)).GetComponent<StoreItem>();
                item.itemId = listings[i].itemId;
                item.meshes = WorldLabel("Meshes", item.transform, kFirstStoreItem + kStoreItemStep * i, listings[i].name);
                NewButton(listings[i].itemId, menu.ShopMenuItemsGroup.transform, listings[i].name, null);
            }
            menu.ShopMenuItemsGroup.GetComponent<ShopElementsManager>().Set("m_ValuePack", menu.ShopMenuItemsGroup.transform.Find(kValuePack).gameObject);
        }

        /// <summary>The test-drive crate (its Animator opens it once enabled) and the cars shown on the parking spaces.</summary>
        static void BuildPrefabs()
        {
            if (msCrate != null)
                return;
            EngineHost.BuildAssets(() =>
            {
                msCrate = WorldLabel("TestDriveCrate", null, Vector3.zero, "Crate");
                RuntimeAnimatorController open = EngineHost.AnimatorController("Crate");
                EngineHost.AddAnimatorState(open, "Open", kCrateOpenSeconds);
                msCrate.AddComponent<Animator>().runtimeAnimatorController = open;
                foreach (PlayerCar car in Assets.GameData.PlayerCars.GetPrefabs())
                    msParkedCars[car.modelName] = WorldLabel("Parked" + car.modelName, null, Vector3.zero, car.modelName);
            });
        }

        static void Place(Transform t, (Vector3 position, Vector3 euler) view)
        {
            t.position = view.position;
            t.rotation = Quaternion.Euler(view.euler);
        }

        static (Vector3, Quaternion) View((Vector3 position, Vector3 euler) view)
        {
            return (view.position, Quaternion.Euler(view.euler));
        }

        /// <summary>A SplinePath whose children are its points.</summary>
        static SplinePath Path(string name, Transform parent, params (Vector3 position, Quaternion rotation)[] points)
        {
            SplinePath path = Make.Object(name, parent, typeof(SplinePath)).GetComponent<SplinePath>();
            for (int i = 0; i < points.Length; i++)
            {
                Transform point = Make.Object("Point" + i, path.transform).transform;
                point.position = points[i].position;
                point.rotation = points[i].rotation;
            }
            return path;
        }

        /// <summary>A world object with a 3D label (its blank art) at that position.</summary>
        static GameObject WorldLabel(string name, Transform parent, Vector3 position, string text)
        {
            GameObject go = Make.Object(name, parent);
            go.transform.position = position;
            Make.Object("Label", go.transform, typeof(TextMesh)).GetComponent<TextMesh>().Set("m_Text", text);
            return go;
        }

        /// <summary>The garage's buy-or-start button: the go icon (child 0) and the price (child 1).</summary>
        static GameObject BuyOrStart(string name, Transform parent, UnityAction onClick)
        {
            GameObject button = Make.Ui(name, parent, typeof(Image), typeof(Button));
            button.GetComponent<Button>().onClick.AddListener(onClick);
            Label("Label", Make.Ui("GoIcon", button.transform, typeof(Image)).transform, "Go");
            Label("Price", button.transform, "");
            return button;
        }

        static Button NewButton(string name, Transform parent, string label, UnityAction onClick)
        {
            Button button = Make.Ui(name, parent, typeof(Image), typeof(Button)).GetComponent<Button>();
            if (onClick != null)
                button.onClick.AddListener(onClick);
            Label("Label", button.transform, label);
            return button;
        }

        static Text Label(string name, Transform parent, string text)
        {
            return Make.Ui(name, parent, typeof(Text)).GetComponent<Text>().Set("m_Text", text);
        }

        static Sprite Picture(string name)
        {
            Sprite sprite = Sprite.Create(new Texture2D(64, 64), new Rect(0f, 0f, 64f, 64f), new Vector2(0.5f, 0.5f));
            sprite.name = name;
            return sprite;
        }
    }
}
