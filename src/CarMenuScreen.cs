/*
 * Drives the car selection menu by wiring reactive streams between the car platform, the color,
 * wheel and power-up unlock panels, the price panel and the footer buttons. Start fills the wheel
 * and power-up panels and hands the stored selected car to the platform. It then reacts to each
 * shown car by loading that car's materials into the color panel, restoring its saved parts and
 * setting the locked-car lighting. Choices made in the panels flow back into the platform as
 * color, wheel and power-up changes. The unlock state of the shown car and of the open tab's item
 * decides which price, footer and play controls can be used, unlock events play audio and send
 * analytics, and the play button commits the configuration before launching the game.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UniRx;
using UnityEngine.Events;
using Solvaro;

public class CarMenuScreen : MonoBehaviour
{
	public UnlockPanel colorPanel;
	public UnlockPanel wheelPanel;
	public UnlockPanel powerUpPanel;

	public CarPlatformController carPlatform;
	public PricePanel carPrice;
	public TabController carConfigPanel;
	public GameObject footer;
	public GameObject footerPurchase;
	public Button playButton;
	public Button unlockCancelButton;

	public float lockedCarLightIntensity = 0.1f;
	public Color lockedCarAmbientColor = new Color32(48, 48, 48, 255);

	public float unlockCarPlatformSpeedup = 40f;

	public string unlockCarAudio;
	public string unlockColorAudio;
	public string unlockWheelAudio;
	public string unlockPowerUpAudio;
	public string unlockFailedAudio;

	public Button PowerUpSelection;
	public Button ColorSelection;
	public Button WheelSelection;

	void Start ()
	{
		var wheels = GameDataManager.Active.Wheels;
		// Wheels are listed cheapest first, and because OrderBy is a stable sort, wheels with
		// equal prices keep the collection's order.
		wheelPanel.Items = wheels.GetPrefabs ().Select(obj => obj.info).OrderBy(obj => obj.price).ToArray();
		wheelPanel.SelectedItem = wheels.DefaultObject.info;

		var powerUps = GameDataManager.Active.PowerUps;
		if (powerUpPanel != null) {
            // The empty power-up is prepended so that "no power-up" is one of the choices, and
            // sorting by price decides where it sits among the others.
            powerUpPanel.Items = (new IUnlockable[]{PowerUpInfo.Empty}).Concat(powerUps.GetObjects()).OrderBy(obj => obj.price).ToArray();
            powerUpPanel.SelectedItem = PowerUpInfo.Empty;
        }

		carPlatform.selectedCar = GameDataManager.Active.SelectedCar;
		
		// Null selections are dropped so the handlers below can read the car's prefab and
		// configuration without null checks.
		var configuredCarStream = carPlatform.selectedCarAsObservable
			.Where(v => v != null);

		configuredCarStream.Subscribe(selection =>
		{
			var carInfo = selection.playerCarPrefab.unlockable;

			colorPanel.Items = carInfo.materials.ToArray();
			// The color list is replaced for each car, so the car's saved color has to be chosen
			// again from the new list.
			colorPanel.SelectItemOrFirst( selection.configuration.color );

			carPrice.text = carInfo.price.ToString();

			wheelPanel.SelectItemOrFirst(selection.configuration.wheels);

			// Cars whose model name starts with "Tank" get no power-up or color choice: both tabs
			// are disabled, their panels are reset with an empty key, and the wheel tab is made
			// active and selected.
			if(selection.modelName.StartsWith("Tank"))
			{
				PowerUpSelection.interactable = false;
				powerUpPanel.SelectItemOrFirst(string.Empty);

				ColorSelection.interactable = false;
				colorPanel.SelectItemOrFirst(string.Empty);

				WheelSelection.GetComponent<TabPage>().MakeActive();
				SetSelected(WheelSelection.gameObject);
			}
			else
			{
				PowerUpSelection.interactable = true;
				ColorSelection.interactable = true;

				powerUpPanel.SelectItemOrFirst(selection.configuration.powerup);
			}

			var light = carPlatform.platform.cameraLighting;
			// Sets the lighting for a locked car: a blackout car is shown fully dark, and any
			// other car gets the dim ambient color and intensity from the fields above.
			light.ambientColor = (carInfo.blackOut ? Color.black : lockedCarAmbientColor);
			light.intensity = (carInfo.blackOut ? 0f : lockedCarLightIntensity);
		}).AddTo(this);

		// Subscribed once the car on show has picked its stored power-up, so the panel's first
		// (empty) choice does not overwrite that car's saved one.
		powerUpPanel.SelectedItemAsObservable.Subscribe(selection => 
		{
			carPlatform.ChangePowerup( selection.key );

		});

		// Switch follows only the unlock stream of the newest shown car, so after browsing away an
		// earlier car's stream can no longer change the price panel or footers.
		configuredCarStream.Select(selection => Unlockable.OnceUnlocked(selection.playerCarPrefab.unlockable))
			.Switch()
			.Subscribe(unlocked =>
			{ 
				carPrice.gameObject.SetActive(!unlocked);
				carConfigPanel.interactable.Value = unlocked;
				carPlatform.platform.overwriteLighting = !unlocked;
				// !unlocked==false evaluates to unlocked, so the play footer shows for owned cars
				// and the purchase footer shows for locked ones.
				footer.SetActive(!unlocked==false);
				footerPurchase.SetActive(!unlocked);
			}).AddTo(this);

		colorPanel.SelectedItemAsObservable
			.Subscribe(mat => {
				if(carPlatform != null)
				{
					// Items that are not car materials are ignored, so only a material key reaches
					// the platform.
					var carMaterial = mat as UnlockableCarInfo.CarMaterial;
					if(carMaterial != null)
						carPlatform.ChangeColor(carMaterial.key);
				}
			}).AddTo(this);
		
		wheelPanel.SelectedItemAsObservable.Subscribe(wheel =>
			{
				// A wheel key with no matching wheel object is never passed to the platform.
				var wheelMesh = wheels.GetObject(wheel.key);
				if(wheelMesh != null && carPlatform != null)
				{
					carPlatform.ChangeWheels(wheel.key);
				}
			}).AddTo(this);

		// Tracks the UnlockPanel of whichever configuration tab is open; pages without one are
		// filtered out, which leaves the previous panel in place.
		var selectedPanelAsObservable = carConfigPanel.activePage
			.Select(page => page.page.AssertComponent<UnlockPanel>())
			.Where(panel => panel != null);

		// DistinctUntilChanged stops a reopened tab from resubscribing, and Switch forwards only
		// the selected items of the most recent panel.
		var unlockPanelSelectionAsObservable = selectedPanelAsObservable
			.DistinctUntilChanged()
			.Select(panel => panel.SelectedItemAsObservable)
			.Switch();

		// The play button can be used only while the item picked in the open tab is unlocked; a
		// null item disables it.
		unlockPanelSelectionAsObservable
			.Select(item => item != null ? Unlockable.OnceUnlocked(item) : Observable.Return(false))
			.Switch()
			.Subscribe(enabled => playButton.interactable = enabled)
			.AddTo(this);
		
		if(playButton != null)
			playButton.onClick.AddListener(PlayBtnClick);
		if(carPrice != null)
			carPrice.onClick.AddListener(UnlockPurchaseClick);
		if(unlockCancelButton != null)
			unlockCancelButton.onClick.AddListener(UnlockCancelClick);

		Unlockable.onUnlockedItem<UnlockableCarInfo>().Subscribe(carInfo => 
			{
				AudioController.Play(unlockCarAudio);

				// If this is the current car, speed it up to be satisfying
				if(carPlatform != null && carPlatform.selectedCar != null && carPlatform.selectedCar.modelName == carInfo.modelName)
				{
					carPlatform.platform.SpeedUp();
				}
			}).AddTo(this);

		Unlockable.onUnlockedItem<UnlockableCarInfo.CarMaterial>()
			.Subscribe(_ => AudioController.Play(unlockColorAudio)).AddTo(this);
		Unlockable.onUnlockedItem<WheelInfo>()
			.Subscribe(_ => AudioController.Play(unlockWheelAudio)).AddTo(this);
		Unlockable.onUnlockedItem<PowerUpInfo>()
			.Subscribe(_ => AudioController.Play(unlockPowerUpAudio)).AddTo(this);

		Unlockable.onUnlockFailed
			.Subscribe(_ => AudioController.Play(unlockFailedAudio)).AddTo(this);

        // A locked item counts as viewed either when it is picked in the open tab or when its car
        // is shown, and each view sends an item.viewed event with the item id.
        unlockPanelSelectionAsObservable.Merge(carPlatform.selectedUnlockableAsObservable)
            .Subscribe(item =>
				{
					if(item != null && !Unlockable.IsUnlocked(item))
						AnalyticsProvider.UniqueEvent("item.viewed", item.itemId);
				}).AddTo(this);

		Unlockable.onUnlocked
			.Subscribe(unlockable => AnalyticsProvider.CustomEvent("item.unlocked", new object[]{"id", unlockable.itemId})).AddTo(this);

	}

	void UnlockCancelClick()
	{
		// Goes back to the last car known to be unlocked, or to the first car if that fails.
		carPlatform.SelectLastUnlockedCar();
	}

	void UnlockPurchaseClick()
	{
		// Speed up the car to be satifying
		carPlatform.platform.SpeedUp();

		// Pretend that an unlock effect is launching here instead and start it
		carPlatform.UnlockSelectedCar();
	}

	void PlayBtnClick()
	{
		// Applies the pending configuration to the selected car before that car is stored as the
		// game's selected car.
		carPlatform.ApplyConfiguration();

		GameDataManager.Active.SelectedCar = carPlatform.selectedCar;

		// The transition callback starts loading the game, and when a transition object is given
		// it is resumed once the preload stream emits through AfterFirstFrame.
		TransitionManager.StartTransition( transition => {

			var preloadStream = GameDataManager.Active.LaunchGame();

			if(transition != null) {
				preloadStream.AfterFirstFrame().Subscribe(_ => transition.Continue());
			}
		}, false);
	}

	/// <summary>
	/// The object is selected first and then deselected unless the input is button driven: with a
	/// StandaloneInputModule in Buttons mode it stays selected, and in every other case the
	/// selection is cleared again.
	/// </summary>
	void SetSelected(GameObject go)
	{
		EventSystem.current.SetSelectedGameObject(go);
		var sim = EventSystem.current.currentInputModule as StandaloneInputModule;
		if(sim != null)
		{
			if(sim.inputMode == StandaloneInputModule.InputMode.Buttons)
			{
				return;
			}
		}

		// Hide when not using buttons
		EventSystem.current.SetSelectedGameObject(null);
	}
}
