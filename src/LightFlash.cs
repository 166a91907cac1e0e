/*
 * Flashes a Light on and off, each phase lasting duration, after an optional delay. It flashes
 * once, or repeats while loop is set, starting on enable or through DoFlash.
 */
using UnityEngine;
using System.Collections;

public class LightFlash : MonoBehaviour
{
	public bool		playOnEnable;
	public bool		loop;
	public float	delay;
	public float	duration = 1.0f;

	void Awake()
	{
		GetComponent<Light> ().enabled = false;	
	}

	IEnumerator DoStart()
	{
		if (delay > 0)
		{
			GetComponent<Light> ().enabled = false;
			yield return new WaitForSeconds(delay);
		}

		// loop is read after each off phase, so clearing it ends the cycle after that phase.
		do
		{
			GetComponent<Light> ().enabled = true;
			yield return new WaitForSeconds (duration);
			GetComponent<Light> ().enabled = false;
			yield return new WaitForSeconds (duration);
		}
		while (loop);
	}

	void OnEnable()
	{
		if (playOnEnable)
		{
			StartCoroutine (DoStart ());
		}
	}

	public void DoFlash()
	{
		if (loop)
			return;

		StartCoroutine (DoStart ());
	}
}
