/*
 * Logs an error and deactivates its object on Awake, so its debug panel and buttons stay hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCanvas : MonoBehaviour {

	// Use this for initialization
	void Awake () {
		Debug.LogError("DebugCanvas object should have been stripped from build");
		gameObject.SetActive(false);
	}

	public CanvasGroup debugPanel;
	public Button debugBtn;
	public Button toggleBtn;
}
