/*
 * When spawned, places a pooled Decor copy of decorPrefab at this object's pose. When despawned,
 * it flags that copy as able to despawn.
 */
using UnityEngine;



public class DecorSpawner : MonoBehaviour {

	public Decor decorPrefab;
	Decor mInstance = null;

	private void OnSpawned() {
		if(decorPrefab == null)
			return;
		Transform tr = Autobahn.Instance.DecorPool.Spawn(decorPrefab.transform, transform.position, transform.rotation);
		mInstance = tr.GetComponent<Decor>();
	}

	private void OnDespawned() {
		if(mInstance!=null) {
			mInstance.CanDespawn = true;
		}
	}

}
