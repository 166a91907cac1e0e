/*
 * Shows and hides a pause panel in one of two modes. One plays the Animator states "PanelShow" and
 * "PanelHide". The other fades a CanvasGroup with LeanTween, ignoring time scale. Back input
 * closes the panel, and button handlers forward to events.
 */
using UnityEngine;

public class PauseCanvas : MonoBehaviour
{
	public delegate void AnimationEvent();

	bool	mShowing = false;
	bool	mHiding = false;

	public bool groupFadeIn = false;
	public GameObject blackOutFinal;
	public float fadeInDuration = 0.5f;

	void OnEnable()
	{
		if (!groupFadeIn) {
			var anim = GetComponent<Animator>();
			anim.Play("PanelShow");
		}
		else {
			// Start fadein
			if (mShowing) return;
			// mShowing stops a second enable from starting an overlapping fade while one is
			// running.
			mShowing = true;
			var group = GetComponent<CanvasGroup>();
			group.alpha = 0f;

			// Ignoring time scale keeps the fade running when the game's time scale is 0.
			LeanTween
				.value(group.gameObject, 0f, 1f, fadeInDuration)
				.setOnUpdate(alpha =>
					group.alpha = alpha
				)
				.setIgnoreTimeScale(true)
				.setOnComplete(_ =>
				{
					mShowing = false;
					OnShownAnimationCompleted();
				});
		}
	}

	/// <summary>
	/// If anything subscribes to OnHidden, it takes over hiding; otherwise the panel deactivates
	/// itself.
	/// </summary>
	void Disable()
	{
		if(OnHidden != null) {
			OnHidden();
		}
		else {
			gameObject.SetActive(false);
		}
	}

	private void OnShownAnimationCompleted()
	{
		if(OnShown != null) OnShown();
	}

	void Update()
	{
		if(  (Input.GetKeyUp(KeyCode.Escape)
		   || InControl.InputManager.ActiveControllerDevice.Action2.WasReleased
		   || InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Back).WasReleased)
		   && !GameScene.BackKeyHandled
		) {
			GameScene.BackKeyHandled = true;
			Close();
		}
	}

	public void Close()
	{		
		if (!groupFadeIn) {
			Animator anim = GetComponent<Animator>();
			anim.Play("PanelHide");
		}
		else {
			// Start fadeout
			if (mHiding) return;
			// mHiding stops repeated Close calls from stacking fade-outs.
			mHiding = true;
			var group = GetComponent<CanvasGroup>();

			LeanTween
				.value(group.gameObject, 1f, 0f, fadeInDuration)
				.setOnUpdate(alpha =>
				             	group.alpha = alpha)
				.setIgnoreTimeScale(true)
				.setOnComplete(_ =>
				{
					mHiding = false;
					Disable();
				});
		}

		// OnClosing fires right away, before any fade or hide animation finishes.
		if(OnClosing != null) {
			OnClosing();
		}
	}

	public void BackBtnClick()
	{
		if(OnBackBtnClick != null) {
			OnBackBtnClick();
		}
	}

	public void ResumeBtnClick()
	{
		if(OnResumeBtnClick != null) {
			OnResumeBtnClick();
		}
	}

	public void RestartBtnBlick()
	{
		if(OnRestartBtnClick != null) {
			OnRestartBtnClick();
		}
	}

	public event AnimationEvent OnShown;
	public event AnimationEvent OnClosing;
	public event AnimationEvent OnHidden;
	public event AnimationEvent OnBackBtnClick;
	public event AnimationEvent OnResumeBtnClick;
	public event AnimationEvent OnRestartBtnClick;
}
