/*
 * Plays a blast sound where the effect spawned, drops the effect to the water surface, restarts
 * its child particle systems, then destroys it after effectLength seconds.
 */
using UnityEngine;
using System.Collections;

public class WaterExplosion : MonoBehaviour
{
	public string blastAudioId;
	public float effectLength = 5.0f;
	
	IEnumerator Start()
	{
		Transform pTransform = GetComponent<Transform>();
		
		Vector3 pos = pTransform.position;
		
		// The sound uses the spawn point, before the height is changed.
		AudioController.Play(blastAudioId,pos);
		
		pos.y = WaterController.waterLevel;
		pTransform.position = pos;
		
		// Play any effects as expected
		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		for(int i=0;i<particleSystems.Length;i++) {
			particleSystems[i].Clear();
			particleSystems[i].Play();
		}

		yield return new WaitForSeconds(effectLength);
		
		Object.Destroy(gameObject);
	}
}
