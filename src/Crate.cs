/*
 * Explodes a pooled crate when a collider tagged "Car" or "Player" enters its trigger, but only
 * once the crate has existed for at least half a second since its last OnSpawned.
 */
using UnityEngine;
using PathologicalGames;

[RequireComponent(typeof(Explosion))]
public class Crate : MonoBehaviour 
{
    private float mLifetime;          
    private float mPlayerImmuneFor = 0.5f;  // time at start of level to be immune from getting hit by car

    private void Awake()
    {
    }

    private void OnSpawned()
    {
        // Resetting here restarts the immunity window each time the crate is spawned again.
        mLifetime = 0;
    }

	void OnTriggerEnter( Collider other )
	{
        if (other.gameObject.tag != "Car" && !( other.gameObject.tag == "Player" && mLifetime >= mPlayerImmuneFor ) )
		{
			return;
		}

        // This check also applies to Car hits, so nothing can explode the crate within 0.5 s of
        // spawning.
        if (mLifetime < mPlayerImmuneFor)
        {
            return;
        }

        GetComponent<Explosion>().Explode();
    }

    private void Update()   
    {
        mLifetime += Time.deltaTime;
    }
}
