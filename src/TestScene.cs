/*
 * Reloads the currently loaded scene by index when RestartScene is called.
 */
using UnityEngine;

public class TestScene : MonoBehaviour {

	public void RestartScene() {
		Application.LoadLevel(Application.loadedLevel);
	}
}
