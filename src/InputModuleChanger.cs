/*
 * At startup, removes ATVRemoteInputModule and disables TouchInputModule here.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class InputModuleChanger : MonoBehaviour {
	void Awake () {
		Destroy (GetComponent <ATVRemoteInputModule>());
		GetComponent<TouchInputModule>().enabled = false;
    }
}
