/*
 * Shows a player's name label and picture on a billboard attached to a car, turning it toward the
 * game camera whenever UpdatePosition is called. SetProfile or SetAvatar turns the display on;
 * despawning hides the billboard and a crash hides only the label.
 */
using UnityEngine;

public class CarAvatar : MonoBehaviour
{
	private bool mActive = false;
	private Car mCar;
	private Material mMaterialInstance;
	private Quaternion mBillboardRotation;

	public GameObject billboard;
	public GameObject avatar;
	public TextMesh nameLabel;
	public Texture2D defaultAvatar;
	public Material defaultMaterial;


	public bool Active { get { return mActive; } }


	// Use this for initialization
	void Awake()
	{
		mCar = GetComponent<Car>();
		if (billboard != null)
		{
			// The rest rotation is stored once so that OnCarInited always rebuilds from it instead
			// of stacking turns across repeated inits.
			mBillboardRotation = billboard.transform.localRotation;
			billboard.SetActive(mActive);
		}
	}

	void OnCarInited()
	{
		Quaternion rotation = mBillboardRotation;
		// For a reversed car the billboard is spun 180 degrees about its vertical axis.
		if (mCar.Reversed)
			rotation = rotation * Quaternion.Euler(0f, 180f, 0f);

		if (billboard != null)
			billboard.transform.localRotation = rotation;
	}

	void OnCrashed()
	{
		nameLabel.gameObject.SetActive(false);
	}

	void OnDespawned()
	{
		if (billboard != null)
			billboard.SetActive(false);
		mActive = false;
	}

	public void UpdatePosition()
	{
		if (!mActive || billboard == null) return;

		billboard.transform.LookAt(GameCamera.mainCameraTransform);
	}

	public void SetProfile(SocialManagerLegacy.IProfile profile)
	{
		nameLabel.text = profile.name;
		SetAvatar(profile.image);
	}

	public void SetAvatar(Texture2D avatarTex)
	{
		// One copy of defaultMaterial is made on first use and kept, so changing the texture
		// affects only this car.
		if (mMaterialInstance == null)
		{
			mMaterialInstance = new Material(defaultMaterial);
			avatar.GetComponent<Renderer>().material = mMaterialInstance;
		}

		// A null texture falls back to defaultAvatar.
		if (avatarTex == null) avatarTex = defaultAvatar;
		mMaterialInstance.SetTexture("_MainTex", avatarTex);

		mActive = true;
		billboard.SetActive(true);
		nameLabel.gameObject.SetActive(true);
	}
}
