/*
 * Swaps this load for a broken prefab when a car or player hits it hard enough.
 */
using UnityEngine;

[RequireComponent(typeof(CarLoadInstance))]
public class CarLoadBreakOnImpact : MonoBehaviour
{
	public CarLoadInstance prefabBroken;		//the broken version of the same car
	public float breakVelocity = 5.0f;			//the velocity to make a car break
	
	private bool mBroken;
	
	// Use this for initialization
	void OnSpawned()
	{
		mBroken = false;
	}
	
	void OnCollisionEnter(Collision col)
	{
		float sqrVelocity = 0;
		sqrVelocity = col.relativeVelocity.sqrMagnitude;
		// Bodies without a rigidbody and other loads never break this one.
		if (col.rigidbody == null || col.rigidbody.GetComponent<CarLoadInstance>() != null)
			return;
		if (col.gameObject.tag != "Car" && col.gameObject.tag != "Player")
			return;
		// The larger of the relative speed and the car's own speed counts.
		if (col.rigidbody.GetComponent<Car>() != null)
			sqrVelocity = Mathf.Max(sqrVelocity, col.rigidbody.GetComponent<Car>().Velocity.sqrMagnitude);
		
		// The check uses squared values to skip a square root. With breakVelocity 5, the threshold
		// is 25, so a speed of 6 (36) breaks the load.
		if (sqrVelocity >= breakVelocity * breakVelocity)
		{
			Debug.Log(Mathf.Sqrt(sqrVelocity));
			Debug.Log("broken after collision with: " + col.transform.name);
			Break();
		}
	}
	
	void Break()
	{
		// Spawns the replacement only once until OnSpawned clears the flag.
		if (mBroken) return;
		mBroken = true;
		GetComponent<CarLoadInstance>().SpawnReplacement(prefabBroken);
	}
}
