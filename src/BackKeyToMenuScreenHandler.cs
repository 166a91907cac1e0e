/*
 * Goes back one screen, or opens SpecificPreviousMenu when backToWhatever is false, on release of
 * Escape, Action2 or Start, or through ButtonCallBack.
 */
using UnityEngine;
using InControl;

public class BackKeyToMenuScreenHandler : MonoBehaviour
{
	public Animator SpecificPreviousMenu;
	public bool backToWhatever;

	void Update()
	{
		if ((Input.GetKeyUp(KeyCode.Escape)
			|| InputManager.ActiveControllerDevice.Action2.WasReleased
			|| InputManager.ActiveDevice.GetControl(InputControlType.Start).WasReleased)
			&& !GameScene.BackKeyHandled
		) {
			// Setting the flag stops other handlers, like the quit prompt, acting on this release.
			GameScene.BackKeyHandled = true;
			if(backToWhatever) {
				ScreenManager.Active.GoBackOneScreen();
			} else {
				ScreenManager.Active.OpenPanel(SpecificPreviousMenu);
			}
		}
	}

	public void ButtonCallBack()
	{
		GameScene.BackKeyHandled = true;
		if(backToWhatever) {
			ScreenManager.Active.GoBackOneScreen();
		} else {
			ScreenManager.Active.OpenPanel(SpecificPreviousMenu);
		}
	}
}
