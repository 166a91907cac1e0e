/*
 * Implements a jump power-up. On the M key, the up arrow, or controller Action1 or Action3 (only
 * on TV and while not paused), it sets the player car spinning. While the car spins, Update checks
 * whether it has reached the next car in its lane. When the spin ends or passes 180, coins are
 * paid once if the car has not crashed and has passed a car. Spin progress is exposed as a 0–1
 * cooldown.
 */
using UnityEngine;
using System;
using UniRx;

public class PowerUpJump : MonoBehaviour, IPowerUp {

	public int jumpEarnAmount = 5;
	public string jumpSoundID;
	public CoinsEarnedEffect coinsEarnedEffect;

	public string jumpEarnAudioId;

	PlayerCar mPlayerCar;
	bool mHandledGameStart;

	bool mWasSpinning;
	bool mCarPassed;
	bool mTooltipShown;
	int mCarJumps;

	public void AddToCar(Car c, PlayerCar p, Rigidbody r)
	{
		mPlayerCar = p;
		p.hasAction.Value = true;
	}

	static float mMusicDieTime = 3;
	static readonly string TooltipName = "JumpTooltip";

	void HideTooltip(bool success = true)
	{
		// A crash hides the tooltip without storing the flag, so the tooltip can show again.
		if (mTooltipShown) {
			if (success) {
				PlayerPrefs.SetInt (TooltipName, 1);
			}
			Tooltip.DestroyTooltip ();
			mTooltipShown = false;
		}
	}

	void Update()
	{
		if (mPlayerCar.car.spinning && !mCarPassed) {
			var car = mPlayerCar.car;
			var lane = car.Autobahn.GetLane (car.Lane);
			if (lane != null) {
				var carFrontPos = car.BahnPosition - car.length * 0.5f;
				var next = lane.GetNext (carFrontPos);
				if (next != null) {
					// Example: with carFrontPos 100 and length 4, the reach is 106; it counts as
					// passed if 106 is greater than the next car's position minus half its length.
					if (carFrontPos + car.length * 1.5f > next.Position - next.Length * 0.5f) {
						mCarPassed = true;
					}
				}
			}
		}

		if (!mPlayerCar.car.spinning || mPlayerCar.car.GetSpinningPos () > 180) {
			// Clearing mWasSpinning afterwards means each jump pays at most once.
			if (mWasSpinning) {
				if (!mPlayerCar.car.HasCrashed && mCarPassed) {
					// Example: 5 coins times a CoinsFact of 2 adds 10.
					int earned = jumpEarnAmount * mPlayerCar.CoinsFact;
					mPlayerCar.coinsCollected = (ELong)((int)mPlayerCar.coinsCollected + earned);

					if (!String.IsNullOrEmpty(jumpEarnAudioId))
						AudioController.Play (jumpEarnAudioId, transform.position);

					mCarJumps++;
				}
				mWasSpinning = false;
			}
		}

		if (Input.GetKeyDown (KeyCode.M) || Input.GetKeyDown(KeyCode.UpArrow) || InControl.InputManager.ActiveDevice.GetControl (InControl.InputControlType.Action1).WasPressed || InControl.InputManager.ActiveDevice.GetControl (InControl.InputControlType.Action3).WasPressed) {
			if (GamePlatform.IsTV && !GameSceneManager.Paused) {
				OnSwipeUp ();
			}
		}

		// Example: a spin position of 90 gives 0.25; when not spinning the value is 1.
		mCooldown.Value = mPlayerCar.car.spinning ? mPlayerCar.car.GetSpinningPos () / 360f : 1f;
	}

	void OnCrashed()
	{
		HideTooltip (false);
	}

	void OnSwipeUp()
	{
		DoAction ();
	}

	void DoAction()
	{
		if (mPlayerCar.car.spinning) {
			return;
		}

		if (mPlayerCar.car.Autobahn == null) {
			return;
		}

		if (mPlayerCar.car.HasCrashed) {
			return;
		}

		mPlayerCar.car.spinning = true;
		mWasSpinning = true;
		// Resets the pass flag so each jump must reach a car again to earn coins.
		mCarPassed = false;
		AudioController.Play (jumpSoundID);
		HideTooltip ();
	}

	public ReactiveProperty<float> GetCooldown()
	{
		return mCooldown;
	}

	public string GetName()
	{
		return "jump";
	}

	ReactiveProperty<float> mCooldown = new ReactiveProperty<float> (1);
}
