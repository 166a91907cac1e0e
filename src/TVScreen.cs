/*
 * A reward prompt that exposes itself through a static Instance, set in Awake and cleared on
 * destroy. SetRewardsAndActivate stores the cancel and play callbacks and shows the reward amount.
 * The exit button and a back press run the cancel callback, and the play button runs the play
 * callback. OnSuccess plays the cash sound and shows the coin animation.
 */
using UnityEngine;
using UnityEngine.UI;

public class TVScreen : MonoBehaviour
{
    public static TVScreen Instance;

    public delegate void OnCancelled();
    public delegate void OnPlayPress();

    private OnCancelled ResumeRegularExecution = null;
    private OnPlayPress PlayPressed = null;

    public Text RewardAmount;

    public string CashEarnedSound;

    public Animator CoinRewardAnimation;

    /// <summary>
    /// Each call replaces the stored callbacks, so button and back presses reach only the latest
    /// caller.
    /// </summary>
    public void SetRewardsAndActivate(RewardConstants.RewardType type, ELong amount, OnCancelled resumeRegularExecution, OnPlayPress playPressed)
    {
        ResumeRegularExecution = resumeRegularExecution;
        PlayPressed = playPressed;

        if (RewardAmount != null)
        {
            RewardAmount.text = amount.ToString();
        }
    }

    public void Awake()
    {
        Instance = this;
    }

    public void OnExitButton()
    {
        ResumeRegularExecution();
    }

    public void OnPlayButton()
    {
        PlayPressed();
    }

    void OnDestroy()
    {
        Instance = null;
    }

    private void Update()
    {
        // Escape or an Action2 release counts as back, unless another handler already took this
        // press; setting the flag stops other handlers acting on the same press.
        if ((Input.GetKeyUp(KeyCode.Escape) ||
            InControl.InputManager.ActiveControllerDevice.Action2.WasReleased ||
            InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action2).WasReleased) && !GameScene.BackKeyHandled)
        {
            GameScene.BackKeyHandled = true;

            ResumeRegularExecution();
        }
    }
    public void OnSuccess()
    {
        AudioController.Play(CashEarnedSound);
        CoinRewardAnimation.gameObject.SetActive(true);
    }
}
