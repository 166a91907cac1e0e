/*
 * On start, saves Screen.png at twice the screen resolution.
 */
using UnityEngine;

public class TakeScreenshot : MonoBehaviour {
	void Start () {
        Application.CaptureScreenshot ("Screen.png", 2);
	}
}
