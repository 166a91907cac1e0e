using System;
using UnityEngine;

/// <summary>
/// Identifies this installation for the player data: a random id made on first use and kept in
/// PlayerPrefs, replaced by a new one when the data asks for a device change (after a reset).
/// Ticks are UTC clock ticks, so saves from different runs compare by time.
/// </summary>
public class PlayerPrefsDeviceManager : IDeviceManager
{
	static readonly string ksDeviceIdKey = "deviceId";

	public string GetDeviceId()
	{
		string deviceId = PlayerPrefs.GetString(ksDeviceIdKey);
		if (string.IsNullOrEmpty(deviceId))
		{
			deviceId = ForceDeviceChange();
		}
		return deviceId;
	}

	public string ForceDeviceChange()
	{
		// "N" format: hex digits only, so the id never holds the save's ',' or ';' separators.
		string deviceId = Guid.NewGuid().ToString("N");
		PlayerPrefs.SetString(ksDeviceIdKey, deviceId);
		return deviceId;
	}

	public long GetTicks()
	{
		return DateTime.UtcNow.Ticks;
	}
}
