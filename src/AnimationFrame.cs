using UnityEngine;

/// <summary>
/// Samples the Animation to the given position.
/// </summary>
[RequireComponent(typeof(Animation))]
public class AnimationFrame : MonoBehaviour 
{
	/// <summary>
	/// The rel position.
	/// </summary>
	public float relPosition = 1;

	private void Start()
	{
		// relPosition is a fraction of the clip length: 1 samples the last frame, 0.5 the middle.
		this.GetComponent<Animation>().clip.SampleAnimation(gameObject, this.GetComponent<Animation>().clip.length * relPosition);
	}
}
