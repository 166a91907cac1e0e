using UnityEngine;
using PathologicalGames;

/// <summary>
/// A car carried as load (a physics body of its own). SpawnReplacement swaps it for another version of
/// the same car, e.g. the broken one: the replacement takes its pose and motion, and this one goes
/// back to the pool it came from (or is destroyed when it was not pooled).
/// </summary>
public class CarLoadInstance : MonoBehaviour
{
	private SpawnPool mPool;

	void OnSpawned(SpawnPool pool)
	{
		mPool = pool;
	}

	void OnDespawned()
	{
		mPool = null;
	}

	public void SpawnReplacement(CarLoadInstance prefab)
	{
		if (prefab == null)
			return;

		Transform tf = transform;
		Transform replacement;
		if (mPool != null)
			replacement = mPool.Spawn(prefab.transform, tf.position, tf.rotation);
		else
			replacement = Instantiate(prefab, tf.position, tf.rotation).transform;
		replacement.localScale = tf.localScale;

		Rigidbody body = GetComponent<Rigidbody>();
		Rigidbody newBody = replacement.GetComponent<Rigidbody>();
		if (body != null && newBody != null)
		{
			newBody.velocity = body.velocity;
			newBody.angularVelocity = body.angularVelocity;
		}

		if (mPool != null)
			mPool.Despawn(tf);
		else
			Destroy(gameObject);
	}
}
