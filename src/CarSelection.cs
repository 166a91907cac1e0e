/*
 * Holds a car model name and its color, wheels and powerup choice, saved as JSON in PlayerPrefs
 * under a per-model key. The name constructor loads the saved JSON and runs it through
 * ApplyConfiguration. ApplyConfiguration copies each part only if the game data reports it
 * unlocked, and saves again when anything changed. The copy constructor lays the non-empty fields
 * of an override over another selection's choice, without checking unlocks or saving.
 */
using UnityEngine;
using System.Xml.Serialization;
using System.Text;
using System;
using PlayerDataModels;

// Transient customized car for the player sided garage.
public class CarSelection
{
	public CarSelection(string modelName)
	{
		mModelName = modelName;

		// ApplyConfiguration reads the active GameDataManager without a null check, so this guard
		// must stay; when it is skipped, mConfiguration keeps its default.
		if (SingletonDataObject<GameDataManager>.Active != null && !string.IsNullOrEmpty(modelName))
		{
			var configString = GetConfigString();
			var config = CarConfiguration.FromJsonString(configString);

			// Accepted fields are set to null in config through the ref, so any field still set
			// afterwards was rejected.
			ApplyConfiguration( ref config);
		}
	}

	public CarSelection(CarSelection carSelection, CarConfiguration configOverwrite)
	{
		mModelName = carSelection.mModelName;

		var config = carSelection.configuration;

		if (!string.IsNullOrEmpty(configOverwrite.color)) { config.color = configOverwrite.color; }

		if (!string.IsNullOrEmpty(configOverwrite.wheels)) { config.wheels = configOverwrite.wheels; }

		if (!string.IsNullOrEmpty(configOverwrite.powerup)) { config.powerup = configOverwrite.powerup; }

		mConfiguration = config;
	}

	public string modelName {  get { return mModelName;} }

	public CarConfiguration configuration { 
		get {return mConfiguration; } 
		set { mConfiguration = value;}
	}


	string GetConfigKey()
	{
		if (string.IsNullOrEmpty(modelName)) { return null; }

		// For example, model Racer gives cars.racer.config, so keys ignore the name's case.
		return "cars." + modelName.ToLower() + ".config";
	}

	string GetConfigString()
	{
		var key = GetConfigKey();

		if (key==null)
		{
			return null;
		}

		return PlayerPrefs.GetString(key);
	}

	void SetConfigString(string value)
	{
		var key = GetConfigKey();

		if (key!=null)
		{
			PlayerPrefs.SetString(key, value);
		}
	}

	public bool ApplyConfiguration(ref CarConfiguration config)
	{
		bool changedAnything = false;

		// Cars.
		if (SingletonDataObject<GameDataManager>.Active.PlayerCars != null)
		{
			var carModel = SingletonDataObject<GameDataManager>.Active.PlayerCars.FindObject(mModelName);

			if (carModel != null)
			{
				// Color.
				var carMaterial = carModel.unlockable.GetMaterial(config.color);

				if (carMaterial != null && carMaterial.IsUnlocked())
				{
					mConfiguration.color = config.color;
					config.color = null;
					changedAnything = true;
				}
			}
		}

		// Wheels.
		if (SingletonDataObject<GameDataManager>.Active.Wheels != null)
		{
			var wheelModel = SingletonDataObject<GameDataManager>.Active.Wheels.FindObject(config.wheels);

			if (wheelModel != null && wheelModel.info.IsUnlocked())
			{
				mConfiguration.wheels = config.wheels;
				config.wheels = null;
				changedAnything = true;
			}
		}
		
		if (SingletonDataObject<GameDataManager>.Active.PowerUps != null)
		{
			
			var powerUpModel = SingletonDataObject<GameDataManager>.Active.PowerUps.FindObject(config.powerup);

			if (powerUpModel != null && powerUpModel.IsUnlocked())
			{
				mConfiguration.powerup = config.powerup;
				config.powerup = null;
				changedAnything = true;
			}
			else if(config.powerup == string.Empty)
			{
                // An empty powerup that matches no unlocked powerup is still accepted, which
                // clears the selection.
                mConfiguration.powerup = string.Empty;
                config.powerup = null;
                changedAnything = true;
			}
		}

		if(changedAnything)
		{
			// Saves the whole merged configuration, not only the fields accepted in this call.
			SetConfigString(mConfiguration.ToJsonString());
		}

		return changedAnything;
	}

	public PlayerCar playerCarPrefab
	{
		get 	
		{
			return SingletonDataObject<GameDataManager>.Active.PlayerCars.GetObjectOrDefault(modelName);
		}
	}


	private string mModelName;

	// Selected configuration to apply to the selected car model.
	private CarConfiguration mConfiguration;
}
