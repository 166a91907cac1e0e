/*
 * Destroys its GameObject despawnTime seconds after Start runs.
 */
using UnityEngine;
using System.Collections;

public class AutoDestruct : MonoBehaviour 
{
	public	float							despawnTime = 5;

	private IEnumerator Start()
	{
		yield return new WaitForSeconds(despawnTime);
		Destroy(gameObject);
	}
}
