/*
 * Fills the pause screen's texts and crash bar from the active player car each time the screen is
 * enabled, and passes button presses on to whoever subscribed to its events. Its owner must
 * subscribe to the events every time the screen is shown, because OnDisable raises OnDisabled and
 * then clears all four events. Update turns an Escape, Action2 or Options release into the same
 * action as the Play button.
 */
using UnityEngine;
using UnityEngine.UI;

using InControl;

public class PauseScreen : MonoBehaviour
{
	public Text damageCausedText;
	public Text mostDamageCausedText;
	public Text crashesCausedText;
	public Image crashesBar;
	
	public delegate void AnimationEvent();
	public event AnimationEvent OnPlayBtnClick, OnHomeBtnClick, OnRestartBtnClick, OnDisabled;

	public string damageCausedTextFormat = "{0:#,0}";

	void OnEnable()
	{
		if (PlayerCar.active != null)
		{
			// The damage is cast to long, so the "#,0" format prints whole numbers with group
			// separators: 12345.6 becomes "12,346".
			long damageCaused = (long)PlayerCar.active.damageCaused.Value;

			if (damageCausedText != null)
			{
                damageCausedText.text = string.Format(damageCausedTextFormat, damageCaused);
            }

			if (mostDamageCausedText != null)
			{
				mostDamageCausedText.text = string.Format(damageCausedTextFormat, PlayerData.Instance.BestCrash.ValueLong);
			}

			int crashesCaused = PlayerCar.active.crashesTotal.Value;

			if (crashesCausedText != null)
			{
				crashesCausedText.text = crashesCaused.ToString();
			}

			if (crashesBar != null)
			{
				// A hundred crashes fill the bar: 40 crashes give 0.4, and 250 are capped at 1.
				crashesBar.fillAmount = Mathf.Min(crashesCaused / 100f, 1f);
			}
		}
	}

	public void PlayBtnClick()
	{
		if (OnPlayBtnClick != null)
		{
			OnPlayBtnClick();
		}
	}

	public void HomeBtnClick()
	{
		if (OnHomeBtnClick != null)
		{
			OnHomeBtnClick();
		}
	}

	public void RestartBtnClick()
	{
		if (OnRestartBtnClick != null)
		{
			OnRestartBtnClick();
		}
	}

	void OnDisable()
	{
		if (OnDisabled != null)
		{
			OnDisabled();
		}

		// This runs after OnDisabled is raised, so handlers added for one showing never fire for a
		// later one.
		OnDisabled = null;
		OnPlayBtnClick = null;
		OnHomeBtnClick = null;
		OnRestartBtnClick = null;
	}

	private void Update()
	{
        // Escape, Action2 or Options, unless another handler already took this press.
        if ((Input.GetKeyUp(KeyCode.Escape) ||
			InputManager.ActiveControllerDevice.Action2.WasReleased ||
            InputManager.ActiveDevice.GetControl(InputControlType.Options).WasReleased) && !GameScene.BackKeyHandled)
		{
			// The flag is set first so that other back-key handlers in the same frame leave this
			// press alone.
			GameScene.BackKeyHandled = true;
			OnPlayBtnClick();
		}
	}


}
