/*
 * Holds the car shown on the preview platform as a reactive selection plus a pending
 * configuration, and rebuilds the preview whenever either one changes. Browsing, unlock and cancel
 * calls set the selection, while the color, wheel and power-up calls push a one-field
 * configuration through the selected car. The preview handler subscribed in Start spawns a new
 * inert car only when the model changes and otherwise reapplies the configuration to the car
 * already shown; Start also picks the first car if none was set. Update reapplies the pending
 * configuration every frame, and the last car seen unlocked is remembered so that a cancelled
 * purchase can return to it.
 */
using System;
using System.Linq;
using UnityEngine;
using UniRx;

public class CarPlatformController : MonoBehaviour
{
    public CarPlatform platform;
    public string selectCarAudioId;

    /// <summary>
    /// The selected car, null until one is assigned through the setter, BrowseCar or
    /// SelectLastUnlockedCar.
    /// </summary>
    private ReactiveProperty<CarSelection> mSelectedCar = new ReactiveProperty<CarSelection>();
    /// <summary>
    /// The last configuration passed to ApplyConfiguration, after the selected car has had the
    /// chance to adjust it.
    /// </summary>
    private ReactiveProperty<CarConfiguration> mSelectedConfiguration = new ReactiveProperty<CarConfiguration>();
    /// <summary>
    /// The last selection known to be unlocked, set when such a car is spawned or unlocked;
    /// SelectLastUnlockedCar returns to it.
    /// </summary>
    private CarSelection mLastUnlockedCar = null;

    public PlayerCarPrefabCollection playerCars { get { return GameDataManager.Active.PlayerCars; } }

    public CarSelection selectedCar { get { return mSelectedCar.Value; } set { mSelectedCar.Value = value; } }
    public UnlockableCarInfo SelectedCarInfo
    {
        get
        {
            if(mSelectedCar.Value == null)
                return null;

            // Resolved from the collection by model name on every read rather than cached.
            return playerCars.GetObject(mSelectedCar.Value.modelName).unlockable;
        }
    }

    public IObservable<CarSelection> configuredCarAsObservable
    {
        get
        {
            // Emits a new CarSelection built from the latest car and configuration whenever either
            // one changes, so subscribers never receive the stored selection object itself.
            return mSelectedCar.Where(selection => selection != null)
                .CombineLatest(mSelectedConfiguration, (selection, config) => new CarSelection(selection, config));
        }
    }

    public IObservable<CarSelection> selectedCarAsObservable
    {
        get { return mSelectedCar; }
    }

    public IObservable<IUnlockable> selectedUnlockableAsObservable
    {
        get {
            return mSelectedCar.Where(selection => selection != null)
                .Select(selection => playerCars.GetObject(selection.modelName).unlockable);
        }
    }

    GameObject SpawnCar(string modelName)
    {
        // An unknown model name yields null instead of a car.
        if(!playerCars.ContainsPrefab(modelName))
            return null;

        // Instantiate player car prefab in preview mode
        GameObject prefab = playerCars.GetPrefab(modelName).gameObject;
        var car = Instantiate(prefab, Vector3.zero, Quaternion.identity);

        // Disable logic and set rb to kinematic
        car.GetComponent<Car>().enabled = false;
        car.GetComponent<PlayerCar>().enabled = false;
        car.GetComponent<Rigidbody>().isKinematic = true;

        // Disable sounds
        var sounds = car.GetComponents<AudioSource>();
        foreach(var sound in sounds)
            sound.enabled = false;
        
        return car;
    }

    void Start()
    {
        configuredCarAsObservable.Subscribe(carSelection => 
		{
			if(platform == null)
				return;

			if(carSelection != null)
			{
				Debug.Log("Selection changed");
				var activeModel = platform.activeModel;
				PlayerCar playerCar = (activeModel != null ? activeModel.AssertComponent<PlayerCar>() : null);
				// A new car is spawned only when nothing is shown or the shown car is a different
				// model, so a change of color, wheels or power-up reuses the car already on the
				// platform.
				if(playerCar == null || playerCar.unlockable.modelName != carSelection.modelName)
				{
					GameObject car = SpawnCar(carSelection.modelName);

					// Store current as last unlocked car
					var spawnedPlayerCar = car.AssertComponent<PlayerCar>();
					if(spawnedPlayerCar != null && spawnedPlayerCar.unlockable.IsUnlocked())
						mLastUnlockedCar = carSelection;

					platform.activeModel = car;
					playerCar = spawnedPlayerCar;
				}

				// Runs on every emission, so both a freshly spawned car and a reused one receive
				// the current parts.
				GameDataManager.Active.ApplyCarConfiguration(playerCar, carSelection.configuration);

				platform.EnforceLayer();
			}
			else
			{
				platform.activeModel = null;
			}
		}).AddTo(this);

        // If no code set a car before Start, the first car in the collection is chosen.
        if(mSelectedCar.Value == null)
        {
            BrowseCar(0, true);
        }
    }

    void Update()
    {
        // Reapplies the pending configuration every frame; the selected car is renotified only
        // when its ApplyConfiguration reports a change.
        ApplyConfiguration();
    }

    void OnEnable()
    {
        // The platform is shown only while this controller is enabled.
        if(platform != null)
        {
            platform.gameObject.SetActive(true);
        }
    }

    void OnDisable()
    {
        if(platform != null)
        {
            platform.gameObject.SetActive(false);
        }
    }

    public void BrowseCar(int relIndex, bool absoluteIndex = false)
    {
        // A missing or empty collection leaves the selection unchanged.
        if(playerCars == null || playerCars.NumberOfPrefabs == 0)
            return;

        // Stays -1 in relative mode when no car is selected or the selected model is not found,
        // and that case below falls back to the first car without applying relIndex.
        int index = -1;
        if(absoluteIndex)
        {
            // Counted from the first car; relIndex is added below.
            index = 0;
        }
        else if(mSelectedCar.Value != null)
        {
            index = playerCars.FindPrefab(mSelectedCar.Value.modelName);
        }
        
        if(index != -1)
        {
            int cnt = playerCars.NumberOfPrefabs;
            index += relIndex;
            // Wraps around in both directions. For example, with 5 cars, 0 + (-1) gives (-1 % 5 + 5)
            // % 5 = 4, and with 1 car it gives 0.
            index = (index % cnt + cnt) % cnt;
        }
        else
        {
            index = 0;
        }

        // A fresh selection is created from the model name alone, so the previous car's
        // configuration is not passed on.
        mSelectedCar.Value = new CarSelection(playerCars.GetObject(index).unlockable.modelName);
    }

    public void ChangeColor(string name)
    {
        // Each change sends ApplyConfiguration below a configuration with only one field set.
        ApplyConfiguration( new CarConfiguration(){ color = name } );
    }

    public void ChangeWheels(string name)
    {
        ApplyConfiguration( new CarConfiguration(){ wheels = name } );
    }

    public void ChangePowerup(string name)
    {
        ApplyConfiguration( new CarConfiguration(){ powerup = name } );
    }


    void ApplyConfiguration(CarConfiguration config)
    {
        var selectedCar = mSelectedCar.Value;
        // The car may adjust config through ref, and when it reports a change the same selection
        // object is republished with SetValueAndForceNotify, because assigning the same value
        // would not notify; the adjusted config is kept for the next Update.
        if(selectedCar.ApplyConfiguration(ref config))
        {
            mSelectedCar.SetValueAndForceNotify(selectedCar);
        }
        mSelectedConfiguration.Value = config;
    }

    public void ApplyConfiguration()
    {
        ApplyConfiguration(mSelectedConfiguration.Value);
    }

    public void SelectPrevCar()
    {
        BrowseCar(-1);
        AudioController.Play(selectCarAudioId);
    }

    public void SelectNextCar()
    {
        BrowseCar(1);
        AudioController.Play(selectCarAudioId);
    }

    public void UnlockSelectedCar()
    {
        var car = SelectedCarInfo;
        if(car == null)
            return;

        // Only a successful unlock becomes the car that SelectLastUnlockedCar returns to.
        if(car.Unlock())
        {
            mLastUnlockedCar = mSelectedCar.Value;
        }
    }

    public void SelectLastUnlockedCar()
    {
        if(mLastUnlockedCar != null)
        {
            // The car comes back with its stored configuration, which may have changed since it
            // was remembered.
            mSelectedCar.Value = new CarSelection(mLastUnlockedCar.modelName);
        }

        // If no car was remembered, or the chosen car is still locked, the first car in the
        // collection is selected instead.
        var car = SelectedCarInfo;
        if(car == null || !car.IsUnlocked())
        {
            BrowseCar(0, true);
        }
    }
}
