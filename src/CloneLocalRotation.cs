/*
 * Copies the source's local rotation onto this object in LateUpdate each frame.
 */
using UnityEngine;

public class CloneLocalRotation : MonoBehaviour
{
	public Transform source;

	void LateUpdate ()
	{
		transform.localRotation = source.localRotation;
	}
}
