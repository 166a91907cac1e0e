using UnityEngine;

/// <summary>
/// Facts about the device the game runs on, and the player data of the running session.
/// </summary>
public static class GameSession
{
	/// <summary>
	/// Devices with less memory (MB) or fewer cores are legacy devices: costly effects are left out
	/// there and the quality level is not adapted.
	/// </summary>
	static readonly int ksLegacyMemorySize = 1024;
	static readonly int ksLegacyProcessorCount = 2;

	static bool msDeviceChecked;
	static bool msIsLegacyDevice;

	public static bool IsLegacyDevice()
	{
		if (!msDeviceChecked)
		{
			msIsLegacyDevice = SystemInfo.systemMemorySize < ksLegacyMemorySize
				|| SystemInfo.processorCount < ksLegacyProcessorCount;
			msDeviceChecked = true;
		}
		return msIsLegacyDevice;
	}

	/// <summary>
	/// Loads the player data afresh from the save, e.g. after it was reset: a new PlayerData is made,
	/// reads the save when it is enabled and becomes PlayerData.Instance.
	/// </summary>
	public static void ReloadPlayerData()
	{
		ScriptableObject.CreateInstance<PlayerData>();
	}
}
