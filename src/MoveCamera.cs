/*
 * Holds inspector-tunable camera speeds for turning, panning, zooming and slow motion, with no
 * behaviour.
 */
using UnityEngine;

public class MoveCamera : MonoBehaviour {

	public float turnSpeed = 4.0f;
	public float panSpeed = 4.0f;
	public float zoomSpeed = 4.0f;
	public float slowMotionSpeed = 0.25f;
}
