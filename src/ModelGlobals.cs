/*
 * Asset holding a lane width, 3.65 by default.
 */
using UnityEngine;

[CreateAssetMenu]
public class ModelGlobals : ScriptableObject {

	[SerializeField] float laneWidth = 3.65f;
	
	public float LaneWidth {
		get {
			return laneWidth;
		}
	}
}
