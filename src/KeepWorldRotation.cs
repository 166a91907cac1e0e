/*
 * Restores the starting world rotation after each frame's updates, ignoring parent rotation.
 */
using UnityEngine;

public class KeepWorldRotation : MonoBehaviour
{
	Quaternion	mWorldRotation;

	void Start()
	{
		mWorldRotation = transform.rotation;	
	}

	void LateUpdate()
	{
		transform.rotation = mWorldRotation;
	}
}
