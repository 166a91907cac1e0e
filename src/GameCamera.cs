using System.Collections;
using UnityEngine;

/// <summary>
/// The game's camera rig. The first Camera on this object or below it is the main camera; without a
/// GameCamera in the scene, Unity's main camera stands in.
/// </summary>
public class GameCamera : MonoBehaviour
{
	static GameCamera msInstance;

	public static GameCamera Instance { get { return msInstance; } }

	public static Camera mainCamera
	{
		get { return msInstance != null && msInstance.mCamera != null ? msInstance.mCamera : Camera.main; }
	}

	public static Transform mainCameraTransform
	{
		get
		{
			Camera camera = mainCamera;
			return camera != null ? camera.transform : null;
		}
	}

	/// <summary>
	/// File the queued screenshot is written to: the name the game's TakeScreenshot uses.
	/// </summary>
	const string kScreenshotFile = "Screen.png";

	Camera mCamera;

	/// <summary>
	/// Set to capture the screen at the end of the frame; cleared when the capture is taken.
	/// </summary>
	public bool screenshotQueued { get; set; }

	void Awake()
	{
		msInstance = this;
		mCamera = GetComponentInChildren<Camera>();
	}

	void OnDestroy()
	{
		if (msInstance == this)
			msInstance = null;
	}

	/// <summary>
	/// Turns rendering of the rig's cameras on or off, e.g. while a full-screen menu covers the scene.
	/// </summary>
	public void SetEnabled(bool enabled)
	{
		foreach (Camera camera in GetComponentsInChildren<Camera>(true))
			camera.enabled = enabled;
	}

	void LateUpdate()
	{
		if (screenshotQueued)
		{
			screenshotQueued = false;
			StartCoroutine(CaptureAtEndOfFrame());
		}
	}

	IEnumerator CaptureAtEndOfFrame()
	{
		// The frame must be rendered completely before it is captured.
		yield return new WaitForEndOfFrame();
		Application.CaptureScreenshot(kScreenshotFile, 1);
	}
}
