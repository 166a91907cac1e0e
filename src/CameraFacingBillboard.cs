/*
 * Turns this object every frame so its forward points opposite the main camera's forward and its
 * up matches the camera's, keeping it facing the screen.
 */
using UnityEngine;

public class CameraFacingBillboard : MonoBehaviour
{
	private Transform mTransform;
	private Transform mMainCameraTransform;
	
	void Start () {
		mTransform = GetComponent<Transform>();
		mMainCameraTransform = GameCamera.mainCameraTransform;
	}
	
	void Update ()
	{
		Quaternion rot = mMainCameraTransform.rotation;
		transform.LookAt(mTransform.position + rot * new Vector3(0, 0, -1), rot * new Vector3(0, 1, 0));
	}
}
