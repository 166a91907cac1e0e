using UnityEngine;
using PathologicalGames;

/// <summary>
/// Roadside decoration spawned by a DecorSpawner. When its road part goes away it is only flagged with
/// CanDespawn; it goes back to its pool once it is also out of the camera's view (behind the camera),
/// so nothing vanishes in sight.
/// </summary>
public class Decor : MonoBehaviour
{
	private SpawnPool mPool;

	public bool CanDespawn { get; set; }

	void OnSpawned(SpawnPool pool)
	{
		mPool = pool;
		CanDespawn = false;
	}

	void LateUpdate()
	{
		if (!CanDespawn || mPool == null)
			return;

		Transform cam = GameCamera.mainCameraTransform;
		if (cam != null && Vector3.Dot(cam.TransformDirection(Vector3.forward), transform.position - cam.position) > 0f)
			return;

		CanDespawn = false;
		mPool.Despawn(transform);
	}
}
