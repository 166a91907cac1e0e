/*
 * Returns a pooled object to its SpawnPool a set time after each spawn.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// Despawns itself after a given time via PoolManager
/// </summary>
public class AutoDespawn : MonoBehaviour 
{
	public	float								despawnTime = 5;
	private	int									mSpawnCounter;

	private void OnSpawned()
	{
		StartCoroutine(CheckDespawn());
	}

	private void OnDespawned()
	{
		mSpawnCounter++;
	}

	private IEnumerator CheckDespawn()
	{
		// Counter value taken at spawn time; a mismatch after the wait means the object was
		// despawned meanwhile, so an old timer leaves a newer spawn alone.
		var id = mSpawnCounter;
		yield return new WaitForSeconds(despawnTime);
		if (id == mSpawnCounter && transform.parent != null)
		{
			var pool = transform.parent.GetComponent<SpawnPool>();
			if (pool != null)
			{
				pool.Despawn(transform);
			}
		}
	}
}
