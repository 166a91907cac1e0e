using UnityEngine;

/// <summary>
/// Facts about the device the game runs on, and the player data of the running session.
/// </summary>
public static class GameSession
{
	/// <summary>
	/// On a legacy (older) device costly effects are left out and the quality level is not adapted: one
	/// with less than 1 GB of memory or a single core.
	/// </summary>
	public static bool IsLegacyDevice()
	{
		return SystemInfo.systemMemorySize < 1024 || SystemInfo.processorCount < 2;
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
