using UnityEngine;
using InControl;

public class BackKeyToCloseDialogue : MonoBehaviour {
	void Update()
	{
		// Releasing Escape, controller Action2 or Start opens the quit confirmation, unless another
		// handler already took this press (e.g. the one that just went back to this screen).
		if ((Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveControllerDevice.Action2.WasReleased || InputManager.ActiveDevice.GetControl(InputControlType.Start).WasReleased)
			&& !GameScene.BackKeyHandled)
		{
			GameScene.ShowMessageBoxOKCancel(
				"Alert".l()
				, "ReallyQuit".l()
				, "Quit".l()
				, "Return".l()
				, (string btn) => {
					// Compares against the localized label, so the button text must come from the
					// same key.
					if(btn == "Quit".l()) {
						// Moves the app to the background instead of ending the process.
						BundleVersionBindings.MoveTaskToBack();
					}
				}
			);
		}
	}
}
