/*
 * Runs the pre-race menu scene: a 3D set with three camera stations (main, garage, shop), a
 * spawned player car, and UI groups that slide in and out as the camera travels between them.
 * MoveTo guards against overlapping moves with mTransitioning and starts DoMoveToMode, which picks
 * a spline, calls the Enter/Leaving hooks, flies the camera, then calls the Entered/Left hooks.
 * Each frame Update consumes the static request flags set elsewhere (StartQueued, AdQueued,
 * MoveToQueued), handles the back key, and turns taps into rays on the ground plane for car, color
 * and dynamite hits. StartGame saves the chosen car and color, switches the game state and runs
 * DoStartGame, which drives car and camera onto the road and then disables the menu.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Fabric.Crashlytics;

using InControl;


public class MainMenu : MonoBehaviour {
	/// <summary>
	/// None means "no request" for mQueuedChange and MoveToQueued; the other three are the camera
	/// stations.
	/// </summary>
	public enum MenuMode {
		None,
		Default,
		Garage,
		Shop,
	}

	public ParticleSystem explosionTest;

	public float buttonHitRadius = 5f;
	public float carHitRadius = 8f;
	public int dynamiteCosts = 50;

	/// <summary>
	/// Mode that Update passes to MoveTo once no transition is running; it starts as None, the
	/// enum's zero value.
	/// </summary>
	MenuMode mQueuedChange;
	/// <summary>
	/// Mode left by the latest transition; read after the camera loop to pick which Left hook runs.
	/// </summary>
	MenuMode mLastMode = MenuMode.Default;
	/// <summary>
	/// Switches to the target mode at the halfway point of the camera travel, not when the move
	/// starts.
	/// </summary>
	MenuMode mMode = MenuMode.Default;
	/// <summary>
	/// Set by MoveTo and cleared on every exit of DoMoveToMode; while true, MoveTo ignores requests
	/// and most of Update's menu logic waits.
	/// </summary>
	bool mTransitioning;
	/// <summary>
	/// Fraction of the current camera travel, from 0 up to just under 1; written only inside
	/// DoMoveToMode's loop.
	/// </summary>
	float mTransitionPos;

	/// <summary>
	/// Filled lazily by AwakeParkingSpaces and never rebuilt once set.
	/// </summary>
	ParkingSpace[] mParkingSpaces;
	/// <summary>
	/// Car chosen in the garage, possibly a locked one; stays null until the player picks a space
	/// or a promotion forces one in Start.
	/// </summary>
	ParkingSpace mSelectedParkingSpace;

	StoreItem[] mStoreItems;
	Animation[] mStoreAnimations;

	bool mRecordingQueued;

	/// <summary>
	/// Set by other code to request a race start; Update acts on it only in Default mode once no
	/// transition runs.
	/// </summary>
	public static bool StartQueued;
	/// <summary>
	/// Consumed by the next Update: shows an interstitial unless a start is also queued, then
	/// clears itself.
	/// </summary>
	public static bool AdQueued;
	public static MainMenu Instance;
	/// <summary>
	/// Defaults to None; any other value makes the next Update call MoveTo with it and reset it.
	/// </summary>
	public static MenuMode MoveToQueued;

	PlayerCar playerCar;
	public PlayerCar defaultPlayerCarPrefab;

	public AudioClip cashSound;

	public GameObject canvas;
	public GameObject UIAchievements;
	public bool showAchievements;

	public GameObject MainMenuGroup;
	public GameObject GarageMenuGroup;
	public GameObject ATVGarageMenuGroup;
	public GameObject GarageMenuItemsGroup;
	public GameObject ShopMenuGroup;
	public GameObject ATVShopMenuGroup;
	public GameObject ShopMenuItemsGroup;
	public GameObject OffersButton;
    public GameObject KamcordButton;
    public GameObject SoundButton;
	public GameObject BuyDynamiteButton;
	public RectTransform DynamiteLabel;
    public GameObject ShopHint;

	public GameObject GoButton;
	public GameObject BuyStartButton;
	public GameObject BuyStartButtonATV;
	public GameObject AchievementBackButton;

	Text BuyOrGoText;
	GameObject BuyOrGoIcon;

	/// <summary>
	/// Duration used by every LeanTween slide of the menu button groups.
	/// </summary>
	public float mButtonsAnimTime;

	public GameObject TVOfferTryCar;
	public GameObject CrateForTestDrivePrefab;
	Animator CrateForTestDrive;
	/// <summary>
	/// Set once the crate animation has waited its time; from then startPressed queues the start
	/// directly.
	/// </summary>
	bool crateDestroyed = false;
	public static bool CrateAnimStarted = false;
	/// <summary>
	/// One-shot flag: Update repositions the best-score label once and then sets this.
	/// </summary>
	public bool BestScoreLabelFixed;

    public GameObject NotificationButton;

	/// <summary>
	/// True while a test-drive car is on show; StartGame and accepting the loss warning in
	/// PSpacePressed clear it.
	/// </summary>
	public static bool hasTestDrive=false;

	MainMenuObject mMainMenuObject;

    /// <summary>
    /// The properties below forward to the scene's MainMenuObject, so they are usable only after
    /// Awake has found it.
    /// </summary>
    public MenuMode mode { get { return mMode; } }
	public SpawnPos spawnPos { get { return mMainMenuObject.spawnPos; } }
	public Autobahn autobahn { get { return mMainMenuObject.autobahn; } }
	public GameObject carPark { get { return mMainMenuObject.carPark; } }
	public GameObject store { get { return mMainMenuObject.store; } }
    public SplinePath cameraPathStart { get { return mMainMenuObject.cameraPathStart; } }
    public SplinePath cameraPathCarPark { get { return mMainMenuObject.cameraPathCarPark; } }
    public SplinePath cameraPathStore { get { return mMainMenuObject.cameraPathStore; } }
	public Transform tapToRaceText { get { return mMainMenuObject.tapToRaceText; } set { mMainMenuObject.tapToRaceText = value; } }
	public Transform carUpBtn { get { return mMainMenuObject.carUpBtn; } set { mMainMenuObject.carUpBtn = value; }}
	public Transform carDownBtn { get { return mMainMenuObject.carDownBtn; } set { mMainMenuObject.carDownBtn = value; } }
	public EasyFontTextMesh bestScoreLabel { get { return mMainMenuObject.bestScoreLabel; } }
	public Checkbox buyDynamiteButton { get { return mMainMenuObject.buyDynamiteButton; } }
	public GameObject buyDynamiteLabel { get { return mMainMenuObject.buyDynamiteLabel; } }
	public GameObject tntCrate { get { return mMainMenuObject.tntCrate; } }
	public Rotating padLock { get { return mMainMenuObject.padLock; } }

	/// <summary>
	/// Instance is published first; mMainMenuObject must be found before the forwarding properties
	/// are read below.
	/// </summary>
	void Awake() {
		Instance = this;

		mMainMenuObject = AnchoredObject.FindAnchor<MainMenuObject>("MainMenuObject");

		// The world-space crate drives the position of the buy-dynamite UI button.
		BuyDynamiteButton.GetComponent<AlignWithWorldTransform>().worldTransform = mMainMenuObject.tntCrate.transform;

		AwakeParkingSpaces();
		mStoreItems = store.GetComponentsInChildren<StoreItem>();
		mStoreAnimations = store.GetComponentsInChildren<Animation>();
	}

	/// <summary>
	/// Idempotent so GetCarPrefab can fill the array on first use regardless of call order.
	/// </summary>
	void AwakeParkingSpaces() {
		if (mParkingSpaces != null)
			return;

		// Passing true includes inactive parking spaces.
		mParkingSpaces = carPark.GetComponentsInChildren<ParkingSpace>(true);
	}

	/// <summary>
	/// Clears the static only if it still points at this object, so a newer menu's registration is
	/// left alone.
	/// </summary>
	void OnDestroy() {
		if (Instance == this)
			Instance = null;
	}

	/// <summary>
	/// Tells the player how many coins are missing and offers the shop; on Apple TV the dialog is
	/// skipped and the camera goes straight to the shop.
	/// </summary>
	void AskToBuy(long missingCoins)
	{
		GameScene.LogEvent("AskToBuy");
		if (!GamePlatform.isAppleTV)
		{
			AnalyticsProvider.CustomEvent("menu.asktobuy.offered");

			GameScene.ShowMessageBoxOKCancel("NotEnoughCoins".l(), string.Format("YouNeedXMoreCoins".l(), missingCoins),"Visit".l(),"Cancel".l(),  (btn) =>
			 { 
				// The callback receives the button label, so it is compared with the same
				// localized string that was shown.
				if(btn == "Visit".l())
				{
					AnalyticsProvider.CustomEvent("menu.asktobuy.accepted");
					moveToShop();
				}
				else
				{
					AnalyticsProvider.CustomEvent("menu.asktobuy.denied");
				}
			});
		}
		else
		{
			moveToShop();
		}

	}

	/// <summary>
	/// Scans the parking spaces for the first whose prefab has this model name and returns it if
	/// unlocked or if allowLocked is set; a locked match without allowLocked keeps scanning. A null
	/// or unmatched name falls through to defaultPlayerCarPrefab, e.g. a saved locked model without
	/// allowLocked yields the default car.
	/// </summary>
	public PlayerCar GetCarPrefab(string modelName, bool allowLocked = false) {
		
		if (modelName != null) {
			AwakeParkingSpaces();
			foreach (var item in mParkingSpaces) {
				if (item.carPrefab.modelName == modelName) {
					if (item.carPrefab.IsUnlocked || allowLocked)
						return item.carPrefab;
				}
			}


		}

		return defaultPlayerCarPrefab;
	}

	static int kMenuSleepTimeout = -1;

	/// <summary>
	/// BuyOrGo references are resolved before the test-drive branch below, which toggles them;
	/// child 0 of the start button is the icon and child 1 holds the Text.
	/// </summary>
	void Start() {
		CrateAnimStarted = false;
		OnEnterMain();

		if (GamePlatform.HasKeyInput) {
			BuyOrGoText = BuyStartButtonATV.transform.GetChild(1).GetComponent<Text>();
		} else {
			BuyOrGoText = BuyStartButton.transform.GetChild(1).GetComponent<Text>();
		}


		if (GamePlatform.HasKeyInput) {
			BuyOrGoIcon = BuyStartButtonATV.transform.GetChild(0).gameObject;
		} else {
			BuyOrGoIcon = BuyStartButton.transform.GetChild(0).gameObject;
		}

		if(!StartQueued)
		{
			Crashlytics.SetKeyValue("gameState", "menu");
		}

		// Interstitials are allowed only when the menu is not about to start a race straight away.
		GameScene.MayShowInterstitial = !StartQueued;

		// The "buy dynamite" label shows only while the player owns no dynamite.
		buyDynamiteLabel.SetActive (PlayerData.Instance.Dynamite.Count == 0);

		if(PlayerData.Instance.PayingUser)
		{
			ShopHint.SetActive(false);
		}

		// A stored test-drive model wins over the saved car: no ad, no automatic start, and the
		// car is fetched even if locked.
		string testDriveModel = PlayerData.Instance.TestDrive.Value;

		if(testDriveModel!=null && testDriveModel != String.Empty)
		{
			AdsManager.DenyNextAd ();
			StartQueued = false;

			PlayerCar car = GetCarPrefab(testDriveModel, true);
			// Must be set before CreateCar, which reads it to spawn the crate and pick the crate
			// start path.
			hasTestDrive = true;
			CreateCar(car);

			BuyOrGoIcon.SetActive(true);
			BuyOrGoText.gameObject.SetActive(false);

    		// The congratulation box shows once; the flag is cleared right after.
    		if(PlayerData.Instance.TestDriveAlert.Value)
    		{
    			GameScene.ShowMessageBoxOK("Congratulations".l("Offers"), "YouHaveWonATestDrive".l("Offers"), "OK".l(), null);
    			PlayerData.Instance.TestDriveAlert.Value=false;
    		}
		}
		else
		{
			// Saved model, or the default car if it is unknown or locked.
			string modelName = PlayerData.Instance.CarModel.Value;
			PlayerCar car = GetCarPrefab(modelName);
			CreateCar(car);
			hasTestDrive = false;
		}
		

		// A promoted model is shown once: if it is not yet in the Promoted set, its parking space
		// is selected, the camera moves to the garage and the model is recorded. StartGame copies
		// the test-drive model into Promote, so a test-driven car is promoted on the next menu
		// visit.
		string promote = PlayerData.Instance.Promote.Value;
		if (promote != null && promote != String.Empty) {
			var promotes = PlayerData.Instance.Promoted.Value;
			bool doSelect = true;
			if (promotes != null) {
				// IndexOf returns -1 when absent, which makes doSelect true; a null set also
				// selects.
				int idx = Array.IndexOf(promotes, promote);
				doSelect = idx < 0;
			}
			if (doSelect) {
				foreach (var item in mParkingSpaces) {
					if (item.carPrefab.modelName == promote) {
						mSelectedParkingSpace = item;
						AnalyticsProvider.CustomEvent("car.selected", new object[] {
							"car", mSelectedParkingSpace.carPrefab.modelName,
							"forced", true
						});
						break;
					}
				}
				// Runs even when no parking space matched, in which case the garage opens with no
				// forced selection.
				moveToGarage ();
				PlayerData.Instance.AddToSet ("Promoted", promote);
			}
		}
		
		string formattedBestScore = string.Empty;

		// A secret value of -1 marks best scores not yet split: with Tank unlocked and a positive
		// best, the best moves into BestCrashSecret and BestCrash is zeroed; otherwise the secret
		// is set to 0.
		long bestCrash = (long) PlayerData.Instance.BestCrash.Value;

		if (PlayerData.Instance.BestCrashSecret.Value == -1)
		{
			if(bestCrash>0 && PlayerData.Instance.IsInSet("UnlockedCars", "Tank"))
			{
				PlayerData.Instance.BestCrash.Value = 0;
				PlayerData.Instance.BestCrashSecret.Value=bestCrash;
			}
			else
			{
				PlayerData.Instance.BestCrashSecret.Value=0;
			}
		}
		
		long bestCrashSecret = (long)PlayerData.Instance.BestCrashSecret.Value;

	    // The label shows the larger of the two, e.g. BestCrash 0 and secret 12000 gives "Best:
	    // $12,000" under a comma-grouping culture; zero or less leaves the label empty.
	    if (bestCrashSecret > bestCrash)
	    {
	    	bestCrash = bestCrashSecret;
	    }

        if (bestCrash > 0)
        {
            formattedBestScore = string.Format("${0:#,0}", bestCrash);
            formattedBestScore = "Best: " + formattedBestScore;
        }

        bestScoreLabel.Text = formattedBestScore;

		playerCar.PlayStartEngineSound();

		// Menu fog uses the same start and end distances as the car.
		GameScene.DisableFog();
        RenderSettings.fogStartDistance = Car.FogStart;
		RenderSettings.fogEndDistance = Car.FogEnd;

        canvas.SetActive(true);

        if (GameScene.IsKamcordEnabled) {
            KamcordButton.SetActive(true);
        }
	}

	/// <summary>
	/// Sends SetChecked(false) by message to every parking space's checkbox.
	/// </summary>
	void UncheckAllCars() {
		foreach (var item in mParkingSpaces) {
			item.checkbox.SendMessage("SetChecked", false);
		}
	}

	/// <summary>
	/// Replaces the shown car: destroys the old one, spawns the prefab at the spawn point with its
	/// Car's model rotation, fits random wheels, restores the saved color and adds a spline
	/// controller that waits until DoStartGame starts it.
	/// </summary>
	void CreateCar(PlayerCar prefab) {
		if (playerCar != null) {
			Destroy(playerCar.gameObject);
			playerCar = null;
		}

		// Clears any tooltip before the car swap.
		if (Tooltip.Instance != null)
			Tooltip.Instance.tooltip = null;

		playerCar = Instantiate(prefab, spawnPos.transform.position, prefab.GetComponent<Car>().modelRotation);
		playerCar.name = prefab.name;
		playerCar.MakeActive();
		
		WheelPrefabCollection wheelPrefabCollection = mMainMenuObject.wheels;
		if (wheelPrefabCollection != null) {
			WheelMesh[] prefabs = wheelPrefabCollection.GetPrefabs();
			// An empty wheel collection keeps the prefab's own wheels.
			if (prefabs.Length > 0) {
				playerCar.car.ReplaceWheels(prefabs[UnityEngine.Random.Range(0, prefabs.Length)]);
			}
		}

		// The crate spawns 1.7 units above the spawn point with its animator off until start is
		// pressed, and the car is lifted 0.22 to fit inside it.
		if (hasTestDrive) {
			CrateForTestDrive = Instantiate(CrateForTestDrivePrefab.GetComponent<Animator>(), spawnPos.transform.position  + new Vector3(0,1.7f,0), Quaternion.identity);
			CrateForTestDrive.enabled = false;
			playerCar.transform.Translate(new Vector3(0,0.22f,0));
		}
		

		
		MaterialChanger materialChanger = playerCar.GetComponentInChildren<MaterialChanger>();
		
		if (materialChanger != null) {
			// PlayerPrefs returns an empty string when no color was saved for this model.
			string colorName = PlayerPrefs.GetString("Color_" + playerCar.modelName);
			materialChanger.ChangeMaterial(colorName);
		}

		bool carCanBeColored = (materialChanger != null);

		// Color arrows appear only for cars that have a MaterialChanger.
		carUpBtn.gameObject.SetActive(carCanBeColored);
		carDownBtn.gameObject.SetActive(carCanBeColored);


		playerCar.gameObject.AddComponent<SplineInterpolator>();
		SplineController carController = playerCar.gameObject.AddComponent<SplineController>();
		// AutoStart is off so the car stays parked until DoStartGame calls FollowSpline.
		carController.AutoStart = false;
		carController.AutoClose = false;
		carController.HideOnExecute = true;
		carController.ForceAverageVelocity = true;

		// A test-drive car leaves by the crate path instead of the normal start path.
		if (hasTestDrive)
		{
			carController.SetPath(spawnPos.startPathCrate);
		}
		else
		{
			carController.SetPath(spawnPos.startPath);
		}
	}

	void OnEnterMain() {

		
		// Analytics for the main menu are skipped when a start is queued or a game is running.
		if (!StartQueued && !GameSceneManager.GameStarted){
			AnalyticsProvider.CustomEvent("menu.main");
			GameScene.LogEvent("MainMenu");
		}

	}

	/// <summary>
	/// Called at the start of the camera move to the garage; marks the selected space and sets the
	/// buy/start button to an icon for an unlocked car or the unlock price for a locked one. With a
	/// test drive active, it only unchecks all spaces.
	/// </summary>
	void OnEnterGarage() {
		AnalyticsProvider.CustomEvent("menu.garage");
		GameScene.LogEvent("CarPark");

		GarageMenuItemsGroup.SetActive(true);
		CarParkElementsManager.current.UncheckAll();

		// With no prior selection, the space holding the current car becomes the selection.
		if(mSelectedParkingSpace == null && !hasTestDrive) {
			string currentModelName = playerCar.modelName;

			foreach (var item in mParkingSpaces) {

				bool isSelectedSpace = (item.carPrefab.modelName == currentModelName);
				if(isSelectedSpace){
				
					if(item.carPrefab.IsUnlocked == false ){

    					mSelectedParkingSpace = item;
    					item.btn.image.sprite = CarParkElementsManager.current.Checked;
                    	BuyOrGoIcon.SetActive(false);
                    	BuyOrGoText.gameObject.SetActive(true);
                    	// Price with group separators, e.g. 25000 shows as "25,000" under a
                    	// comma-grouping culture.
                    	BuyOrGoText.text = String.Format("{0:#,0}",mSelectedParkingSpace.carPrefab.unlockPrice);


					} else {

				
						mSelectedParkingSpace = item;
							
						item.btn.image.sprite = CarParkElementsManager.current.Checked;

						BuyOrGoIcon.SetActive(true);
                    	BuyOrGoText.gameObject.SetActive(false);

					}

				}
			}
		} else if (mSelectedParkingSpace != null && !hasTestDrive){

			if (mSelectedParkingSpace.carPrefab.IsUnlocked == true ){
    			mSelectedParkingSpace.btn.image.sprite = CarParkElementsManager.current.Checked;

				BuyOrGoIcon.SetActive(true);
                BuyOrGoText.gameObject.SetActive(false);
			} else {

				mSelectedParkingSpace.btn.image.sprite = CarParkElementsManager.current.Checked;
				BuyOrGoIcon.SetActive(false);
                BuyOrGoText.gameObject.SetActive(true);
                BuyOrGoText.text = String.Format("{0:#,0}",mSelectedParkingSpace.carPrefab.unlockPrice);

			}

		}

	}
    /// <summary>
    /// Returns "classic" when any in-app product info was loaded, otherwise "classic_np".
    /// </summary>
    public static string GetCurrentStoreType()
    {
        bool isPaying = GameScene.inAppProductInfo.Count > 0;

        if(isPaying)
        {
            return "classic";
        }
        else
        {
           return "classic_np";
        }
    }

	void OnLeavingGarage() {
		// The car is swapped only when the selection is unlocked and differs from the shown car; a
		// locked selection leaves the current car in place.
		if (mSelectedParkingSpace != null && mSelectedParkingSpace.carPrefab.IsUnlocked && playerCar.modelName!=mSelectedParkingSpace.carPrefab.modelName) {
			CreateCar(mSelectedParkingSpace.carPrefab);
		}
		
		if (GamePlatform.HasKeyInput) {
			// y = -200 is the hidden position for the button groups; the Entered hooks slide them
			// back to 0.
			LeanTween.move(ATVGarageMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,-200f,0f),mButtonsAnimTime); 
		} else {
			LeanTween.move(GarageMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,-200f,0f),mButtonsAnimTime); 
		}
	}

	/// <summary>
	/// Runs after the camera has arrived elsewhere, so the garage items stay visible during the
	/// flight.
	/// </summary>
	void OnLeftGarage() {
		GarageMenuItemsGroup.SetActive(false);
	}

	/// <summary>
	/// Poses every store animation at time 0 before the camera arrives; playback starts only in
	/// OnEnteredStore.
	/// </summary>
	void OnEnterStore() {
		GameScene.MayShowInterstitial = false;
		AnalyticsProvider.CustomEvent("menu.store");
		GameScene.LogEvent("Store");
		ShopMenuItemsGroup.SetActive(true);

		foreach (var item in mStoreItems) {
			item.ShowMeshes();
		}

		foreach (Animation anim in mStoreAnimations) {
			if (anim.clip == null)
				continue;

			// place animation store at start
			anim.clip.SampleAnimation(anim.gameObject, 0);
		}
	}

	/// <summary>
	/// Called when the camera reaches the store: restarts each store animation from time 0 at
	/// normal speed, slides the shop buttons and hint in, and focuses the offers button if active
	/// or else the value pack.
	/// </summary>
	void OnEnteredStore() {
		// start animation
		foreach (Animation anim in mStoreAnimations) {
			if (anim.clip == null)
				continue;

            anim[anim.clip.name].time = 0;
            anim[anim.clip.name].speed = 1;
			anim.Play();
		}

		if (!GamePlatform.HasKeyInput) {
			LeanTween.move(ShopMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,0f,0f),mButtonsAnimTime);
		} else {
			LeanTween.move(ATVShopMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,0f,0f),mButtonsAnimTime);
		}



        LeanTween.move(ShopHint.GetComponent<RectTransform>(), new Vector3(0f, 0f, 0f), mButtonsAnimTime);

        if (OffersButton.gameObject.activeSelf)
        {
            EventSystem.current.SetSelectedGameObject(OffersButton);
        }
        else
        {
            EventSystem.current.SetSelectedGameObject(ShopMenuItemsGroup.GetComponent<ShopElementsManager>().GetValuePack());
        }
    }

	void OnLeavingStore() {
		if (!GamePlatform.HasKeyInput) {
			LeanTween.move(ShopMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,-200f,0f),mButtonsAnimTime);
		} else {
			LeanTween.move(ATVShopMenuGroup.GetComponent<RectTransform>(), new Vector3(0f,-200f,0f),mButtonsAnimTime);
		}

		// The hint is slid up by its own height to hide it.
		LeanTween.move(ShopHint.GetComponent<RectTransform>(), new Vector3(0f, ShopHint.GetComponent<RectTransform>().rect.height, 0f), mButtonsAnimTime);
	}
	
	void OnLeavingDefault()
	{
		LeanTween.move(MainMenuGroup.GetComponent<RectTransform>(),  new Vector3(0f,-200f,0f),mButtonsAnimTime);
        SoundButton.SetActive(false);
        BuyDynamiteButton.SetActive(false);

		if(NotificationButton!=null)
		{
	    	NotificationButton.SetActive(false);
    	}
	}

	void OnLeftStore() {
		foreach (StoreItem item in mStoreItems) {
			item.HideMeshes();
		}

		ShopMenuItemsGroup.SetActive(false);
	}
	
	/// <summary>
	/// Called on arrival in the garage: slides the buttons in, starts the padlock motion, and
	/// focuses the start button for a test drive or the selected space's button otherwise.
	/// </summary>
	void OnEnteredGarage() {
		if (!GamePlatform.HasKeyInput) {
			LeanTween.move(GarageMenuGroup.GetComponent<RectTransform>(),  new Vector3(0f,0f,0f),mButtonsAnimTime);
		} else {
			LeanTween.move(ATVGarageMenuGroup.GetComponent<RectTransform>(),  new Vector3(0f,0f,0f),mButtonsAnimTime);
		}

		padLock.moveTillVisible();

		if(hasTestDrive)
		{
			if(GamePlatform.HasKeyInput)
			{
				EventSystem.current.SetSelectedGameObject(BuyStartButtonATV.gameObject);
			}
			else
			{
				EventSystem.current.SetSelectedGameObject(BuyStartButton.gameObject);
			}
		}
		else if(mSelectedParkingSpace!=null)
			EventSystem.current.SetSelectedGameObject(mSelectedParkingSpace.btn.gameObject);
	}

	void OnEnteredDefault()
	{
		LeanTween.move(MainMenuGroup.GetComponent<RectTransform>(),  new Vector3(0f,0f,0f),mButtonsAnimTime);
		// Sound, dynamite and notification buttons return only on non-key-input platforms and when
		// no start is pending.
		if(!StartQueued && !GamePlatform.HasKeyInput)
		{
            SoundButton.SetActive(true);
            BuyDynamiteButton.SetActive(true);

			if(NotificationButton!=null)
			{
	    		NotificationButton.SetActive(true);
    		}
		}
			


		EventSystem.current.SetSelectedGameObject(GoButton);
	}

	/// <summary>
	/// Runs as a coroutine started by MoveTo; every exit path must leave mTransitioning false or
	/// MoveTo will ignore all later requests.
	/// </summary>
	IEnumerator DoMoveToMode(MenuMode mode) {
		// Moving to the current mode does nothing.
		if (mMode == mode) {
			mTransitioning = false;
			yield break;
		}

		if(mode!=MenuMode.Default)
		{
			GameScene.MayShowInterstitial = false;
		}
		
		// Default and Garage share cameraPathCarPark, Garage and Shop share cameraPathStore, and
		// going back plays the path reversed; MoveTo turns direct Default/Shop jumps into a Garage
		// stop, and any other pair ends without moving.
		SplineController cameraController = GameCamera.mainCamera.GetComponentInParent<SplineController>();
		bool reversed = false;
		if (mode == MenuMode.Default) {
			if (mMode == MenuMode.Garage) {
				cameraController.SetPath(cameraPathCarPark);
				reversed = true;
			}
		} else if (mode == MenuMode.Garage) {
			if (mMode == MenuMode.Default) {
				cameraController.SetPath(cameraPathCarPark);
			} else if (mMode == MenuMode.Shop) {
				cameraController.SetPath(cameraPathStore);
				reversed = true;
			} else {
				mTransitioning = false;
				yield break;
			}
		} else if (mode == MenuMode.Shop) {
			if (mMode == MenuMode.Garage) {
				cameraController.SetPath(cameraPathStore);
			} else {
				mTransitioning = false;
				yield break;
			}
		}

		cameraController.FollowSpline(reversed);

		// Enter hooks of the target run before Leaving hooks of the source, both at the start of
		// the flight.
		mLastMode = mMode;

		if (mode == MenuMode.Garage)
			OnEnterGarage();
		else if (mode == MenuMode.Shop)
			OnEnterStore();
		else if (mode == MenuMode.Default)
			OnEnterMain();

		if (mLastMode == MenuMode.Garage)
			OnLeavingGarage();
		else if (mLastMode == MenuMode.Shop)
			OnLeavingStore();
		else if (mLastMode == MenuMode.Default)
			OnLeavingDefault();

		// Counts time against the camera path duration; mMode flips on the first frame at or past
		// half, e.g. a 2 s path flips once t reaches 1 s. If Duration is 0 or less the loop never
		// runs and mMode keeps its old value.
		float t = 0;
		mTransitionPos = 0;
		while (t < cameraController.Duration) {
			mTransitionPos = t / cameraController.Duration;
			yield return null;
			t += Time.deltaTime;

			if (t >= cameraController.Duration * 0.5f)
				mMode = mode;
		}
		
		// actually enable target state
		if (mMode == MenuMode.Shop)
			OnEnteredStore();
		else if (mMode == MenuMode.Garage)
			OnEnteredGarage();
		else if(mMode == MenuMode.Default)
			OnEnteredDefault();

		// Left hooks run after the Entered hooks, once the camera has arrived.
		if (mLastMode == MenuMode.Garage)
			OnLeftGarage();
		else if (mLastMode == MenuMode.Shop)
			OnLeftStore();

		mTransitioning = false;
	}

	/// <summary>
	/// Ignores calls while a move is running. A Default-to-Shop or Shop-to-Default request is sent
	/// to the Garage first with the real target in mQueuedChange, which Update passes to MoveTo
	/// after arrival, e.g. from Default, "shop" flies to the garage and then on to the shop.
	/// </summary>
	public void MoveTo(MenuMode mode) {
		if (mTransitioning)
			return;
		mTransitioning = true;

		if (mMode == MenuMode.Default && mode == MenuMode.Shop) {
			mode = MenuMode.Garage;
			mQueuedChange = MenuMode.Shop;
		} else if (mMode == MenuMode.Shop && mode == MenuMode.Default) {
			mode = MenuMode.Garage;
			mQueuedChange = MenuMode.Default;
		}
	
		StartCoroutine(DoMoveToMode(mode));
	}

	/// <summary>
	/// For an orthographic camera the screen point is rescaled into the camera's pixel rect, e.g. x
	/// 960 on a 1920-wide screen with a 960-pixel camera becomes 480.
	/// </summary>
	Ray GetScreenPointToRay(Vector3 clickPosition) {
		Camera cam = GameCamera.mainCamera;
		if (!cam.orthographic)
			return cam.ScreenPointToRay(clickPosition);
		
		clickPosition.x = clickPosition.x / Screen.width * cam.pixelWidth;
		clickPosition.y = clickPosition.y / Screen.height * cam.pixelHeight;

		return cam.ScreenPointToRay(clickPosition);
	}

	void Update() {
		// While a game runs or time is paused, all menu groups are hidden and nothing else is
		// handled.
		if (GameSceneManager.GameStarted || Time.timeScale == 0) {
			MainMenuGroup.SetActive(false);
			if (!GamePlatform.HasKeyInput) {
				ShopMenuGroup.SetActive(false);
			} else {
				ATVShopMenuGroup.SetActive(false);
			}
			if (!GamePlatform.HasKeyInput) {
				GarageMenuGroup.SetActive(false);
			} else {
				ATVGarageMenuGroup.SetActive(false);
			}
			
			ShopMenuItemsGroup.SetActive(false);
			GarageMenuItemsGroup.SetActive(false);
			return;
		}

		if (MoveToQueued != MenuMode.None) {
			MoveTo (MoveToQueued);
			MoveToQueued = MenuMode.None;
		}

		if (AdQueued) {
			if (!StartQueued) {
				GameScene.ShowInterstitial ();
			}
			AdQueued = false;
		}

		// The tap-to-race text goes at once, but the race starts only from Default mode with no
		// move running; the return skips the rest of this frame.
		if (StartQueued) {
			if (tapToRaceText != null) {
				Destroy(tapToRaceText.gameObject);
				tapToRaceText = null;
			}
			if (mMode == MenuMode.Default && !mTransitioning) {
				StartQueued = false;
				StartGame (true);
				return;
			}
		}
		

		// Back key
        if ((Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveControllerDevice.Action2.WasReleased || InputManager.ActiveDevice.GetControl(InputControlType.Back).WasReleased) && !GameScene.BackKeyHandled) {			

			
			if (!mTransitioning) {
				if (mMode == MenuMode.Shop) {
					mQueuedChange = MenuMode.Garage;
				} else if (mMode == MenuMode.Garage) {
					mQueuedChange = MenuMode.Default;
				}
			}

			if (mQueuedChange != MenuMode.None || mTransitioning) {
				GameScene.BackKeyHandled = true;
			}
		}

		// Perform queued change if any
		if (mQueuedChange != MenuMode.None && !mTransitioning) {
			MoveTo(mQueuedChange);
			mQueuedChange = MenuMode.None;
		}

		// Check button clicking
		bool click = false;
		Vector3 clickPosition = Input.mousePosition;
        if (Input.GetMouseButtonDown (0) && !GamePlatform.IsTV) {
			click = true;
		}

		if (Input.touchCount > 0 && !GamePlatform.IsTV) {
			if (Input.touches [0].phase == TouchPhase.Began) {
				click = true;
			}
			clickPosition = Input.touches [0].position;
		}

		// 6.25 is a 2.5-unit radius squared, used for the dynamite crate hit.
		float boxHitRadiusSqr = 6.25f;
		float buttonHitRadiusSqr = buttonHitRadius * buttonHitRadius;


		// The pressed dynamite button stays checked only while the pointer, projected onto the
		// ground plane y = 0, stays within 2.5 units of it; mouse up or a cancelled touch releases
		// it.
		if (buyDynamiteButton.Checked) {
			if (Input.GetMouseButtonUp(0) || Input.touchCount > 0 && Input.touches[0].phase == TouchPhase.Canceled) {
				buyDynamiteButton.Checked = false;
			} else {
				bool hitBoxCursor = false;
				Ray ray = GetScreenPointToRay(clickPosition);
				Plane plane = new Plane(Vector3.up, 0);
				float distance = 0;
				if (plane.Raycast(ray, out distance)) {
					Vector3 point = ray.GetPoint(distance);
					hitBoxCursor = (buyDynamiteButton.transform.position - point).sqrMagnitude < boxHitRadiusSqr;
				}
				buyDynamiteButton.Checked = hitBoxCursor;
			}
		}


		// Taps in the bottom 20% of the screen never reach the 3D scene, and in Default mode
		// neither do taps in the top-left or top-right 20% corner. E.g. on 1000x800, (900, 700)
		// sets both maxima to 0.8 and fails x < 800, while (500, 700) passes.
		float yMaxBorder = 1f;
		float xMaxBorder = 1f;
		float xMinBorder = 0f;

		if (mMode == MenuMode.Default && clickPosition.x > Screen.width * 0.8f && clickPosition.y > Screen.height *0.8f) {
			yMaxBorder = 0.8f;
			xMaxBorder = 0.8f;
		}

		if (mMode == MenuMode.Default && clickPosition.x < Screen.width * 0.2f && clickPosition.y > Screen.height *0.8f) {
			xMinBorder = 0.2f;
			yMaxBorder = 0.8f;
		}

		bool play2DHitCheck = (clickPosition.y > Screen.height * 0.2f 
			&& clickPosition.y < Screen.height * yMaxBorder 
			&& clickPosition.x < Screen.width * xMaxBorder 
			&& clickPosition.x > Screen.width * xMinBorder);

		if (click && !GameScene.InputBlocked) {
			if(play2DHitCheck){

				bool menuButtonPressed = false;
				Ray ray = GetScreenPointToRay(clickPosition);
				Plane plane = new Plane(Vector3.up, 0);
				float distance = 0;
				if (plane.Raycast(ray, out distance)) {
					Vector3 point = ray.GetPoint(distance);
					if (explosionTest != null) {
						PathologicalGames.PoolManager.Pools["Shuriken"].Spawn(explosionTest.transform, point, Quaternion.identity);
					}

					// In the garage the nearest parking space to the hit point counts if within
					// carHitRadius, e.g. 8 gives a squared limit of 64.
					if (mMode == MenuMode.Garage) {
						ParkingSpace closestSpace = null;
						float closestDistSqr = float.PositiveInfinity;
						foreach (var item in mParkingSpaces) {
							float distSqr = (item.transform.position - point).sqrMagnitude;
							if (distSqr < closestDistSqr) {
								closestDistSqr = distSqr;
								closestSpace = item;
							}
						}
						if (closestSpace != null && closestDistSqr < carHitRadius * carHitRadius)
							PSpacePressed(closestSpace, false);
					} else if (mMode == MenuMode.Default) {
						// Assumed a button hit until no button matches; arrows step the color by
						// +1 or -1. A dynamite hit within buttonHitRadius but outside 2.5 units
						// still counts as a button, so that tap neither checks the crate nor
						// starts the race.
						menuButtonPressed = true;

						if (carUpBtn.gameObject.activeInHierarchy && (carUpBtn.position - point).sqrMagnitude < buttonHitRadiusSqr) {
							playerCar.gameObject.GetComponentInChildren<MaterialChanger>().StepMaterial(1);
						} else if (carDownBtn.gameObject.activeInHierarchy && (carDownBtn.position - point).sqrMagnitude < buttonHitRadiusSqr) {
							playerCar.gameObject.GetComponentInChildren<MaterialChanger>().StepMaterial(-1);
						} else if ((buyDynamiteButton.transform.position - point).sqrMagnitude < buttonHitRadiusSqr) {
							if ((buyDynamiteButton.transform.position - point).sqrMagnitude < boxHitRadiusSqr) {
								buyDynamiteButton.Checked = true;
							}
						} else {
							menuButtonPressed = false;
						}
					}
				}

				// Any other tap in idle Default mode starts the race, or opens the crate first for
				// a test drive; a tap that misses the ground plane also counts. This is skipped in
				// the editor.
				if (mMode == MenuMode.Default && !mTransitioning && !menuButtonPressed && !Application.isEditor) {
					if (hasTestDrive) {
    					CrateForTestDrive.enabled=true;
    					StartCoroutine(CrateAnimFinished());
					} else {
						StartGame();
					}

				}

			}

		}
		

		if (mMode == MenuMode.Default && !mTransitioning) {
			if (Input.GetKeyDown(KeyCode.W) || Input.GetKeyDown(KeyCode.Return)) {
				StartGame();
			}
		}

		// The Start control cycles the car color when the car supports it.
		if (mMode == MenuMode.Default && !mTransitioning 
			&& InputManager.ActiveDevice.GetControl(InputControlType.Start).WasPressed
			&& playerCar.gameObject.GetComponentInChildren<MaterialChanger>() != null) {
			
					playerCar.gameObject.GetComponentInChildren<MaterialChanger>().StepMaterial(1);
				
		}

        // Once, the label is moved to 98% of the viewport width at its own height, clamped into
        // 0..1.
        if (!BestScoreLabelFixed && mMode == MenuMode.Default && !mTransitioning)
        {

			var maxWidth = bestScoreLabel.GetMaxLineWidth();

            var viewportPos = GameCamera.mainCamera.WorldToViewportPoint(bestScoreLabel.transform.position);
            
            viewportPos.x = 0.98f ;
            viewportPos.y = Mathf.Clamp01(viewportPos.y);

            bestScoreLabel.transform.position = GameCamera.mainCamera.ViewportToWorldPoint(viewportPos);

            BestScoreLabelFixed = true;
        }

		// In each idle mode, only that mode's groups are kept active; during moves the tweens are
		// left alone.
		if (mMode == MenuMode.Default && !mTransitioning) {
			MainMenuGroup.SetActive(true);
			if (!GamePlatform.HasKeyInput) {
				GarageMenuGroup.SetActive(false);
			} else {
				ATVGarageMenuGroup.SetActive(false);
			}
			
			if (!GamePlatform.HasKeyInput) {
				ShopMenuGroup.SetActive(false);
			} else {
				ATVShopMenuGroup.SetActive(false);
			}
			ShopMenuItemsGroup.SetActive(false);
			GarageMenuItemsGroup.SetActive(false);
		} else if (mMode == MenuMode.Garage && !mTransitioning) {
			MainMenuGroup.SetActive(false);
			if (!GamePlatform.HasKeyInput) {
				GarageMenuGroup.SetActive(true);
			} else {
				ATVGarageMenuGroup.SetActive(true);
			}
			
			GarageMenuItemsGroup.SetActive(true);
			if (!GamePlatform.HasKeyInput) {
				ShopMenuGroup.SetActive(false);
			} else {
				ATVShopMenuGroup.SetActive(false);
			}
			
			ShopMenuItemsGroup.SetActive(false);
		} else if (mMode == MenuMode.Shop && !mTransitioning) {
			MainMenuGroup.SetActive(false);
			if (!GamePlatform.HasKeyInput) {
				GarageMenuGroup.SetActive(false);
			} else {
				ATVGarageMenuGroup.SetActive(false);
			}

			GarageMenuItemsGroup.SetActive(false);
			if (!GamePlatform.HasKeyInput) {
				ShopMenuGroup.SetActive(true);
			} else {
				ATVShopMenuGroup.SetActive(true);
			}

			ShopMenuItemsGroup.SetActive(true);
		}
			
		// Whenever no tween is running, the dynamite label eases back to scale 1 over 0.2 s,
		// undoing the 1.2 pop from BuyDynamite.
		if(!LeanTween.isTweening(DynamiteLabel.gameObject))
		{
			LeanTween.scale(DynamiteLabel,new Vector3(1.0f,1.0f,1.0f), 0.2f);
		}

	}



	/// <summary>
	/// The test drive is cleared and its model moved into Promote, and the menu buttons hide,
	/// before the GameStarted check, so a repeated call still does that part. It then saves the car
	/// model and color, switches the state machine to Playing, and runs MoveText and DoStartGame.
	/// </summary>
	public void StartGame(bool showAd = true) {
		hasTestDrive=false;
		PlayerData.Instance.Promote.Value = PlayerData.Instance.TestDrive.Value;
		PlayerData.Instance.TestDrive.Value = String.Empty;
		MainMenuGroup.SetActive(false);
		BuyDynamiteButton.SetActive(false);

		if(NotificationButton!=null)
		{
	    	NotificationButton.SetActive(false);
    	}
    	SoundButton.SetActive(false);


		if (GameSceneManager.GameStarted)
			return;

		Crashlytics.SetKeyValue("gameState", "playing");

		PlayerData.Instance.CarModel.Value = playerCar.modelName;

		var eventProperties = new object[] {
			"car", playerCar.modelName,
			"num", PlayerData.Instance.GamesPlayed.TotalValue
		};
		AnalyticsProvider.LogGameStart("default", eventProperties);
	
		GameScene.LogEvent("StartGame", new string[]{"car", playerCar.modelName});

		MaterialChanger materialChanger = playerCar.GetComponentInChildren<MaterialChanger>();
		if (materialChanger != null) {
			string materialName = materialChanger.MaterialName;
			if (materialName != null) {
				// The color is saved under the same "Color_" key that CreateCar reads.
				PlayerPrefs.SetString("Color_" + playerCar.modelName, materialName);
			}
		}

		GameSceneManager.Active.StateMachine.ChangeState(GameState.Playing);
		GameScene.MayShowInterstitial = false;

		StartCoroutine(MoveText());
		StartCoroutine(DoStartGame());
		canvas.SetActive(false);
		carPark.SetActive(false);
		autobahn.StartGame ();
		GameScene.CacheInterstitial();
        GameScene.CacheRewardedVideo();
	}

	/// <summary>
	/// Hides the color arrows and clears their references, then stops the tap-to-race animation,
	/// waits 0.75 s and pulls the text along -z with delta = -15·t² for 3 s, reaching about -135,
	/// before hiding it.
	/// </summary>
	IEnumerator MoveText() {
		if (carUpBtn != null) {
			carUpBtn.gameObject.SetActive(false);
			carUpBtn = null;
		}
		if (carDownBtn != null) {
			carDownBtn.gameObject.SetActive(false);
			carDownBtn = null;
		}
		if (tapToRaceText != null) {
			SimpleAnimation anim = tapToRaceText.GetComponentInChildren<SimpleAnimation>();
			if (anim != null) {
				anim.Active = false;
			}

			yield return new WaitForSeconds(0.75f);

			Vector3 position = tapToRaceText.position;
			Vector3 delta = Vector3.zero;
			float time = 0;
			while (time < 3) {
				yield return null;
				delta.z = -15 * time * time;
				time += Time.deltaTime;
				tapToRaceText.position = position + delta;
			}
			
			tapToRaceText.gameObject.SetActive(false);
			tapToRaceText = null;
		}
	}

	/// <summary>
	/// Final cleanup at the end of DoStartGame; references MoveText already cleared are skipped by
	/// the null checks.
	/// </summary>
	void DestroyText() {
		if (carUpBtn != null) {
			GameObject.Destroy(carUpBtn.gameObject);
			carUpBtn = null;
		}
		if (carDownBtn != null) {
			GameObject.Destroy(carDownBtn.gameObject);
			carDownBtn = null;
		}
		if (tapToRaceText != null) {
			GameObject.Destroy(tapToRaceText.gameObject);
			tapToRaceText = null;
		}
		if (bestScoreLabel != null) {
			bestScoreLabel.gameObject.SetActive(false);
		}

		if (buyDynamiteLabel != null) {
			buyDynamiteLabel.gameObject.SetActive(false);
		}
		
		if (tntCrate != null) {
			tntCrate.SetActive(false);
		}

	}

	/// <summary>
	/// Drives the car along its start spline for raceStartDuration with lane 3 blocked, timing the
	/// camera to finish with it, then hands the car to the road at lane 3, removes menu props and
	/// disables this object.
	/// </summary>
	IEnumerator DoStartGame() {
		if (AudioVolumeController.Active == null)
			AudioListener.volume=GameSettings.MaxVolume;

		playerCar.PlayStartRaceSound();
		playerCar.car.StartEngineSoundOverTime(2);

		SplineController carController = playerCar.GetComponent<SplineController>();
		SplineController cameraController = GameCamera.mainCamera.GetComponentInParent<SplineController>();
		
		// For a hovercraft, the last transform under the start camera path is moved 7.5 units back
		// on its local z.
		if(playerCar.GetComponent<Hovercraft>() != null)
		{
			Transform[] childTransforms = cameraPathStart.gameObject.GetComponentsInChildren<Transform>();
			childTransforms[childTransforms.Length-1].localPosition = new Vector3(childTransforms[childTransforms.Length-1].localPosition.x, childTransforms[childTransforms.Length-1].localPosition.y, childTransforms[childTransforms.Length-1].localPosition.z - 7.5f);	
		}

		cameraController.SetPath(cameraPathStart);
		
		
		float duration = playerCar.raceStartDuration;

		carController.Duration = duration;
		autobahn.BlockLaneForPlayer (duration,3,playerCar);
		carController.FollowSpline();


		// A shorter camera path starts later so both end together, e.g. car 5 s and camera 3 s:
		// wait 2 s, start the camera, wait 3 s. A longer camera path starts at once and is waited
		// on only for the car's duration.
		if (cameraController.Duration < duration) {
			yield return new WaitForSeconds(duration - cameraController.Duration);
			duration = cameraController.Duration;
		}
		cameraController.FollowSpline();
		yield return new WaitForSeconds(duration);

		autobahn.InitPlayerCar(playerCar.gameObject, autobahn.GetPart(0f).GetBahnPosition(playerCar.transform.position), 3);
		
		if(mRecordingQueued)
		{
			mRecordingQueued = false;
		}
		
		DestroyText();

		gameObject.SetActive(false);
	}

	public void PlayCashSound()
    {
        MasterAudio.PlaySound(MasterAudio.SoundType.CashSound);
    }

    public IEnumerator PlayDelayedCashSound(float delay)
    {
        yield return new WaitForSeconds(delay);
        PlayCashSound();
    }

    /// <summary>
    /// PurchaseItem returns how many were bought, so 1 is success: the total is raised, data
    /// synchronized and the label popped. On failure the shortfall is offered, e.g. cost 50 with 30
    /// coins asks for 20.
    /// </summary>
    public void BuyDynamite() {
		long oldCoins = PlayerData.Instance.Coins.TotalValue;
		if (PlayerData.Instance.Dynamite.PurchaseItem(1, PlayerData.Instance.Coins, dynamiteCosts ) == 1) {
			PlayerData.Instance.DynamiteTotal.AddAmount(1);
			PlayerData.Instance.Synchronize();
			PlayCashSound();
			LeanTween.scale(DynamiteLabel, new Vector3(1.2f, 1.2f, 1.2f), 0.2f);
			
			AnalyticsProvider.LogResourceEvent(AnalyticsProvider.ResourceFlowType.Sink, "Coins", dynamiteCosts, "Items", "Dynamite");
			AnalyticsProvider.CustomEvent("dynamite.buy");
		} else {
			AskToBuy(dynamiteCosts - PlayerData.Instance.Coins.TotalValue);
		}
		
	}

	/// <summary>
	/// On TV the platform achievements UI opens. Elsewhere the panel toggles: time is locked under
	/// "Achievements" while it is open and unlocked when closing, the camera and any game-over
	/// canvas are disabled while it shows, and focus moves to its back button or to the go button.
	/// </summary>
	public void OnAchievementPressed() {

		if (GamePlatform.IsTV)
        {
            GameScene.ShowAchievements();
        }
        else
        {
    		// activeSelf is read before the toggle, so true here means the panel is about to
    		// close.
    		if (UIAchievements.activeSelf) {
    			TimeManager.UnlockTime("Achievements");
    		} else {
    			TimeManager.LockTime("Achievements");
    		}
    		
    		UIAchievements.SetActive(!UIAchievements.activeSelf);
    		GameCamera.Instance.SetEnabled(!UIAchievements.activeSelf);
    		showAchievements = !showAchievements;

    		if (GameOverMenu.Active != null && GameOverMenu.Active.canvas != null) {
    			var gameOverCanvasGroup = GameOverMenu.Active.canvas.GetComponent<CanvasGroup>();
                gameOverCanvasGroup.interactable = !UIAchievements.activeSelf;
                gameOverCanvasGroup.blocksRaycasts = !UIAchievements.activeSelf;

    		}

    		if (UIAchievements.activeSelf) {
    			
    			EventSystem.current.SetSelectedGameObject(AchievementBackButton);
    		} else {
    			
    			EventSystem.current.SetSelectedGameObject(GoButton);
    		}
		}
	}

	public void OnLeaderBoardPressed() {
		GameScene.ShowLeaderboards ();
	}

	public void ShowAchievementsOnline() {
		GameScene.ShowAchievements ();
	}


	public void moveToDefault()
	{
		MoveTo (MenuMode.Default);
	}

	public void moveToShop()
	{
		MoveTo (MenuMode.Shop);
	}

	public void moveToGarage()
	{
		MoveTo (MenuMode.Garage);
	}

	/// <summary>
	/// With an unopened test-drive crate, the crate animation plays and CrateAnimFinished later
	/// queues the start; otherwise the start is queued for Update.
	/// </summary>
	public void startPressed()
	{
		if(hasTestDrive && !crateDestroyed)
		{
			CrateForTestDrive.enabled = true;
			StartCoroutine(CrateAnimFinished());
		}
		else{
			StartQueued = true;
		}
	}
	

	/// <summary>
	/// A test drive returns to Default and opens the crate. An unlocked selection queues the start
	/// and returns to Default, where Update starts the race on arrival. A locked one is bought with
	/// coins or, failing that, AskToBuy shows the shortfall; the button then shows the icon or the
	/// price.
	/// </summary>
	public void buyOrStartPressed()
	{
		if(hasTestDrive)
		{
			moveToDefault();
			CrateForTestDrive.enabled = true;
			StartCoroutine(CrateAnimFinished());
		}
		else
		{
			if(mSelectedParkingSpace!=null && mSelectedParkingSpace.carPrefab.IsUnlocked)
			{
				StartQueued=true;
				moveToDefault();
			}
			else
			{
				// Balance captured before the unlock attempt, so the shortfall shown uses it.
				long oldCoins = PlayerData.Instance.Coins.TotalValue;
				
				if(PlayerData.Instance.UnlockItemWithCoins(mSelectedParkingSpace.carPrefab.modelName, mSelectedParkingSpace.carPrefab.unlockPrice))
				{
					PlayerData.Instance.Synchronize();
					mSelectedParkingSpace.UpdateLock();
					PlayCashSound();
					
					AnalyticsProvider.CustomEvent("car.unlocked", new object[] {"car", mSelectedParkingSpace.carPrefab.modelName});
					AnalyticsProvider.LogResourceEvent(AnalyticsProvider.ResourceFlowType.Sink, "Coins", mSelectedParkingSpace.carPrefab.unlockPrice, "Cars", mSelectedParkingSpace.carPrefab.modelName);
					GameScene.LogEvent("UnlockCar", new string[]{"car", mSelectedParkingSpace.carPrefab.modelName});
					GameScene.UnlockCarAchievement(mSelectedParkingSpace.carPrefab.modelName);

					// When no car can be test-driven any more, the "ctd" push tag is set to
					// "false".
					if(!PlayerCar.CanTestDriveCar()){
						OneSignal.SendTag("ctd", "false");
					}
				}
				else
				{
					AnalyticsProvider.CustomEvent("car.tryunlock", new object[] {"car", mSelectedParkingSpace.carPrefab.modelName});
					AskToBuy (mSelectedParkingSpace.carPrefab.unlockPrice - oldCoins);
				}
			}

			if (mSelectedParkingSpace.carPrefab.IsUnlocked == true ){

				BuyOrGoIcon.SetActive(true);
				BuyOrGoText.gameObject.SetActive(false);
			} else {

				BuyOrGoIcon.SetActive(false);
				BuyOrGoText.gameObject.SetActive(true);
				BuyOrGoText.text = String.Format("{0:#,0}",mSelectedParkingSpace.carPrefab.unlockPrice);
			}
		}
	}

	public void offerPressed()
	{
		AnalyticsProvider.CustomEvent("menu.store.offers");
	}
    public void KamCordPressed()
    {
    }

	public void SetFocusOnButton(GameObject button) {
	}

	IEnumerator ButtonFocusCoroutine(GameObject button) {
		yield return new WaitForSeconds(mButtonsAnimTime + 1);
	}

	/// <summary>
	/// On touch devices other than TV, button presses are ignored because taps reach this method
	/// through Update's ground-plane hit test with fromButton false.
	/// </summary>
	public void PSpacePressed(ParkingSpace pSpace, bool fromButton = false) {
		if (fromButton && Input.touchSupported && !GamePlatform.IsTV) {
			return;
		}
		if (pSpace == null)
			return;


		// The selection change is logged only when a different space was selected before.
		if(mSelectedParkingSpace!=null && pSpace!=mSelectedParkingSpace)
		{
			AnalyticsProvider.CustomEvent("car.selected", new object[] {"car", pSpace.carPrefab.modelName, "forced", false});
		}

		// With a test drive active, choosing another car first asks to give it up; Continue clears
		// the test drive and its crate and then selects like the normal path, while Cancel changes
		// nothing. The test-drive car stays shown until OnLeavingGarage swaps in an unlocked
		// choice.
		if (hasTestDrive) {
    		GameScene.ShowMessageBoxOKCancel("Alert".l(), "TestDriveLostWarning".l("Offers"), "Continue".l(), "Cancel".l(), (btn) =>
    		{
    			if(btn == "Continue".l())
    			{
        			hasTestDrive = false;
    				PlayerData.Instance.TestDrive.Value=String.Empty;
    				PlayerData.Instance.TestDriveAlert.Value=false;

                    if(CrateForTestDrive != null)
                    {
                        Destroy(CrateForTestDrive.gameObject);
                    }

					if(pSpace.carPrefab.IsUnlocked) {
						CarParkElementsManager.current.UncheckAll();

					
						BuyOrGoIcon.SetActive(true);
											BuyOrGoText.gameObject.SetActive(false);
						mSelectedParkingSpace = pSpace;
						
						pSpace.btn.image.sprite = CarParkElementsManager.current.Checked;

						if (GamePlatform.HasKeyInput) {
							EventSystem.current.SetSelectedGameObject(BuyStartButtonATV.gameObject);
						} else {
							EventSystem.current.SetSelectedGameObject(BuyStartButton.gameObject);
						}

					} else {
						CarParkElementsManager.current.UncheckAll();
						mSelectedParkingSpace = pSpace;

						
							BuyOrGoIcon.SetActive(false);
							BuyOrGoText.gameObject.SetActive(true);
							BuyOrGoText.text = String.Format("{0:#,0}",mSelectedParkingSpace.carPrefab.unlockPrice);
							
						if (GamePlatform.HasKeyInput) {
							EventSystem.current.SetSelectedGameObject(BuyStartButtonATV.gameObject);
						} else {
							EventSystem.current.SetSelectedGameObject(BuyStartButton.gameObject);
						}
							

						pSpace.btn.image.sprite = CarParkElementsManager.current.Checked;
					}

    			}else{
    				return;
    			}



        	});
		} else {

		// Selects the space and sets the button to the start icon when unlocked or to the price
		// when locked, then focuses the button for the platform.
		if(pSpace.carPrefab.IsUnlocked) {
			CarParkElementsManager.current.UncheckAll();

		
				BuyOrGoIcon.SetActive(true);
									BuyOrGoText.gameObject.SetActive(false);
				mSelectedParkingSpace = pSpace;
				
				pSpace.btn.image.sprite = CarParkElementsManager.current.Checked;

				if (GamePlatform.HasKeyInput) {
					EventSystem.current.SetSelectedGameObject(BuyStartButtonATV.gameObject);
				} else {
					EventSystem.current.SetSelectedGameObject(BuyStartButton.gameObject);
				}

		} else {
			CarParkElementsManager.current.UncheckAll();
			mSelectedParkingSpace = pSpace;

		
			BuyOrGoIcon.SetActive(false);
			BuyOrGoText.gameObject.SetActive(true);
			BuyOrGoText.text = String.Format("{0:#,0}",mSelectedParkingSpace.carPrefab.unlockPrice);
			
			if (GamePlatform.HasKeyInput) {
				EventSystem.current.SetSelectedGameObject(BuyStartButtonATV.gameObject);
			} else {
				EventSystem.current.SetSelectedGameObject(BuyStartButton.gameObject);
			}
			
			

			pSpace.btn.image.sprite = CarParkElementsManager.current.Checked;
		}

		}
	}

	/// <summary>
	/// Lets other code replace the shown car with a given prefab.
	/// </summary>
	public void playerCarSpawnOffer(PlayerCar prefab){
		CreateCar(prefab);

	}

	/// <summary>
	/// Hides the main group, then points MainMenuGroup at the shop group, so every later use of
	/// that field in this class, including Update and StartGame, acts on the shop group. After 0.7
	/// s it marks the crate opened and queues the start.
	/// </summary>
	public IEnumerator CrateAnimFinished() {
		MainMenuGroup.SetActive(false);
		if (!GamePlatform.HasKeyInput) {
			MainMenuGroup = ShopMenuGroup;
		} else {
			MainMenuGroup = ATVShopMenuGroup;
		}
		CrateAnimStarted = true;
		yield return new WaitForSeconds(0.7f);
		crateDestroyed = true;
		StartQueued = true;
	}
}
