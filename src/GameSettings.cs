using UnityEngine;

/// <summary>
/// The player's sound settings, kept in PlayerPrefs.
/// </summary>
public static class GameSettings
{
	static readonly string ksMutedKey = "Muted";
	static readonly string ksIceMutedKey = "IceMuted";

	/// <summary>
	/// All game sound off.
	/// </summary>
	public static bool Muted
	{
		get { return PlayerPrefs.GetInt(ksMutedKey, 0) != 0; }
		set { PlayerPrefs.SetInt(ksMutedKey, value ? 1 : 0); }
	}

	/// <summary>
	/// The ice cream truck's music off.
	/// </summary>
	public static bool IceMuted
	{
		get { return PlayerPrefs.GetInt(ksIceMutedKey, 0) != 0; }
		set { PlayerPrefs.SetInt(ksIceMutedKey, value ? 1 : 0); }
	}

	/// <summary>
	/// The listener volume the settings allow: 0 when muted, else full.
	/// </summary>
	public static float MaxVolume
	{
		get { return Muted ? 0f : 1f; }
	}
}
