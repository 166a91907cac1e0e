using System;
using System.Collections.Generic;
using UnityEngine;


/// <summary>
/// Metadata for an unlockable power-up: the prefab Car.ReplacePowerUp puts on the car and, per car
/// model, where the prefab's named child anchors go.
/// </summary>
public class PowerUpInfo : ScriptableObject, IUnlockable
{
	/// <summary>
	/// Local placement of the prefab child with this name.
	/// </summary>
	[Serializable]
	public class Anchor
	{
		public string name;
		public Vector3 position;
		public Quaternion rotation = Quaternion.identity;
		public Vector3 scale = Vector3.one;
	}

	[Serializable]
	public class AnchorListForModel
	{
		public string modelId;	// name of the car's CarInfo
		public List<Anchor> anchors = new List<Anchor>();
	}

	public static readonly string ksItemIdPrefix = "powerups.";

	private static PowerUpInfo msEmpty;

	/// <summary>
	/// The "no power-up" choice: empty key, no prefab, free.
	/// </summary>
	public static PowerUpInfo Empty
	{
		get
		{
			if (msEmpty == null)
			{
				msEmpty = CreateInstance<PowerUpInfo>();
				msEmpty.name = "Empty";
			}
			return msEmpty;
		}
	}

	public string powerUpName = string.Empty;
	public int unlockPrice;
	public Sprite icon;
	public GameObject powerUpPrefab;
	public List<AnchorListForModel> anchorsForModels = new List<AnchorListForModel>();


	#region Type Database Implementation

	/// <summary>
	/// For example, power-up "X" gives "powerups.X". Renaming powerUpName changes the stored unlock
	/// id.
	/// </summary>
	public string itemId { get { return ksItemIdPrefix + key; } }
	public string key { get { return powerUpName; } }
	public int price { get { return unlockPrice; } }

	#endregion
}
