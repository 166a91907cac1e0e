/*
 * Hides this object's MeshRenderer at start on platforms without key input and leaves it shown
 * otherwise.
 */
using UnityEngine;

public class HideMeshWhenTouchEnabled : MonoBehaviour {

	// Use this for initialization
	void Start () {
		var mesh = GetComponent<MeshRenderer> ();
		if(mesh!=null && !GamePlatform.HasKeyInput)
		{
			mesh.enabled = false;
		}
	}
}
