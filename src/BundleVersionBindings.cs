using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Bridge to the native Android side of the app. Off the device: the TV flag comes from env
/// DEVICE_TV=1, and the files folder is "files" under env UNITY_DATA_PATH (else the working folder).
/// </summary>
public static class BundleVersionBindings
{
	/// <summary>
	/// The app's private files folder (Android's getFilesDir), made on first use.
	/// </summary>
	public static string FilesDir
	{
		get
		{
			string root = Environment.GetEnvironmentVariable("UNITY_DATA_PATH");
			string path = Path.Combine(string.IsNullOrEmpty(root) ? Directory.GetCurrentDirectory() : root, "files");
			Directory.CreateDirectory(path);
			return path;
		}
	}

	/// <summary>
	/// True on a TV device (remote and game pad instead of touch).
	/// </summary>
	public static bool IsDeviceTV
	{
		get { return Environment.GetEnvironmentVariable("DEVICE_TV") == "1"; }
	}

	/// <summary>
	/// Sends the app to the background without ending it (the Android back-button behaviour); off
	/// the device there is no task to move, so the request is only reported.
	/// </summary>
	public static void MoveTaskToBack()
	{
		Debug.Log("[platform] MoveTaskToBack");
	}
}
