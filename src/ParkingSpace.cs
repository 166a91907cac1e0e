/*
 * Places the car model for a parking space, plus an optional locked-state model. UpdateLock then
 * switches the padlock and models to follow carPrefab.IsUnlocked.
 */
using UnityEngine;

public class ParkingSpace : MonoBehaviour
{
	public GameObject	checkbox;
	public GameObject	padlock;
	public PlayerCar	carPrefab;


	public GameObject	carMeshPrefab;
	public GameObject	carLockedMeshPrefab;
	public float			carScale = 1.0f;
	public UnityEngine.UI.Button		btn;

	private GameObject	mCar;
	private GameObject	mCarLocked;

	// Use this for initialization
	void Start()
	{
		if (carMeshPrefab != null)
		{
			mCar = Object.Instantiate(carMeshPrefab, this.transform.position, this.transform.rotation);
			// Only the unlocked model is scaled by carScale.
			mCar.transform.localScale *= carScale;
			mCar.transform.parent = transform;
		}
		if (carLockedMeshPrefab != null)
		{
			mCarLocked = Object.Instantiate(carLockedMeshPrefab, this.transform.position, this.transform.rotation);
			mCarLocked.transform.parent = transform;
			mCarLocked.SetActive(false);
		}

		UpdateLock();
	}

	public void UpdateLock()
	{
		if (carPrefab != null)
		{
			if (padlock != null)
				padlock.SetActive(!carPrefab.IsUnlocked);

			if (mCar != null)
				mCar.SetActive(carPrefab.IsUnlocked || (mCarLocked == null));

			if (mCarLocked != null)
				mCarLocked.SetActive(!carPrefab.IsUnlocked);

			carPrefab.UpdateMaterial(mCar);
		}
	}
}
