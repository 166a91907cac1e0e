/*
 * Keeps its object at an offset in another transform's local space each frame. It destroys itself
 * once the game is not running, the van has hacked, or the player's car has crashed.
 */
using UnityEngine;

public class GroundEffect : MonoBehaviour
{
	public Transform toFollow;
	public Vector3 offset;

	private Hackervan mHVan;

	void Start()
	{
		mHVan = PlayerCar.active.GetComponent<Hackervan>();
	}

	void Update()
	{
		if (MainMenu.StartQueued || !GameSceneManager.GameStarted ||
			(mHVan != null && mHVan.HasHacked) || (GameSceneManager.GameStarted && PlayerCar.active.car.HasCrashed))
		{
			Destroy(gameObject);
		}
		if (toFollow != null)
		{
			transform.position = toFollow.TransformPoint(offset);
		}
	}
}
