/*
 * Metadata for one wheel, which can be unlocked under item id "wheels." + modelName.
 */
using UnityEngine;


/// <summary>
/// Metadata for a unlockable wheel.
/// </summary>
public class WheelInfo : ScriptableObject, IUnlockable
{
	public static readonly string ksItemIdPrefix = "wheels.";

    public string modelName;
    public int unlockPrice;
    public Sprite icon;


	#region Type Database Implementation

	public string itemId { get { return ksItemIdPrefix + key; } }
	public string key { get { return modelName; } }
	/// <summary>
	/// Unlockable treats a price of zero or below as always unlocked.
	/// </summary>
	public int price { get { return unlockPrice; } }

	#endregion
}
