using UnityEngine;

public class CrateFinishedDestruct : StateMachineBehaviour 
{
	
	// Called on the first update frame when the animation state is entered
	public override void OnStateEnter( Animator animator, AnimatorStateInfo stateInfo, int layerIndex )
	{
		// Plays the crate's own sound when the destruct state starts; an animator without an
		// AudioSource plays nothing.
		AudioSource audioSource = animator.GetComponent<AudioSource>();
		if ( audioSource != null )
		{
			audioSource.Play();
		}
	}
}
