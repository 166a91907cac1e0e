/*
 * Adds the Ice Truck's jump action and melody to a PlayerCar. A jump input starts a spin, and
 * while spinning, Update checks whether the truck has cleared the next car in its lane. When the
 * spin stops or its position passes 180, Update pays coins once and counts the jump. Music starts
 * at game start for the active car and, after a crash, falls in pitch until it stops. A first-time
 * tooltip is stored as seen only after a jump.
 */
using System;
using UnityEngine;
using UniRx;
using InControl;
using PathologicalGames;

// Custom script for the Ice Truck which plays a melody that dies out
// when the truck is destroyed.
//
[RequireComponent(typeof(PlayerCar))]
public class IceTruck : MonoBehaviour
{
	public AudioSource			music;
	public AudioSource			jumpSound;
	public CoinsEarnedText		coinsEarnedText;
	public string jumpEarnAudioId;
	public int jumpEarnAmount = 5;

	PlayerCar					mPlayerCar;
	bool						mHandledGameStart;
	bool						mMusicEnabled;
	bool						mWasSpinning;
	bool						mCarPassed;
	bool mTooltipShown;
    public GameObject Mesh;

	private ReactiveProperty<int> mCarJumps = new ReactiveProperty<int>(0);
	public ReactiveProperty<int> CarJumps { get { return mCarJumps; } }

	private static float mMusicDieTime = 3.0f;
	private static readonly string TooltipName = "JumpTooltip";

	void Awake ()
	{
		mPlayerCar = GetComponent<PlayerCar> ();
		// The tooltip appears until the stored flag is set; HideTooltip(true) sets it, but a crash
		// does not.
		if (PlayerPrefs.GetInt(TooltipName, 0) == 0 && Tooltip.Instance != null)
		{
			if (GamePlatform.IsButtonRemoteTV)
			{
                Tooltip.Instance.tooltip = (TooltipName + "_TV").l();
			}
			else
			{
                Tooltip.Instance.tooltip = TooltipName.l();
			}
			mTooltipShown = true;
		}

        if (MainMenu.hasTestDrive)
        {
            Mesh.SetActive(false);
        }
    }

	void OnGameStart()
	{
		if (GetComponent<PlayerCar> () != null && GetComponent<PlayerCar> ().IsActivePlayerCar) {
			EnableMusic ();
		}
	}

	void HideTooltip(bool success = true)
	{
		if (mTooltipShown == true)
		{
			if (success == true)
			{
				PlayerPrefs.SetInt(TooltipName, 1);
			}
			Tooltip.DestroyTooltip ();
			mTooltipShown = false;
		}
	}

	void Update ()
	{

        if (MainMenu.CrateAnimStarted)
        {
            Mesh.SetActive(true);
        }

        if (mMusicEnabled && mPlayerCar.car.HasCrashed)
		{
			music.volume = 1;

			float minPitch = 0;
			// Pitch drops by deltaTime / 3 each frame, never rises and never goes below 0, so from
			// 1 it fades out in about 3 seconds.
			music.pitch = Mathf.Min (Mathf.Max (minPitch, music.pitch - Time.deltaTime / mMusicDieTime), music.pitch);
			if (music.pitch < Mathf.Epsilon)
			{
				DisableMusic();
			}
		}

		if (mPlayerCar.car.spinning && !mCarPassed)
		{
			Car car = mPlayerCar.car;
			Lane lane = car.Autobahn.GetLane(car.Lane);
			if (lane != null)
			{
				// p is the truck's rear end; the pass counts once a point one full length ahead of
				// its centre reaches the rear of the next car found from p.
				float p = car.BahnPosition - car.length * 0.5f;
				Lane.CarEntry next = lane.GetNext(p);
				if (next != null)
				{
					if (p + car.length * 1.5f > next.Position - next.Length * 0.5f)
					{
						mCarPassed = true;
					}
				}
			}
		}

		// A spin counts as done when spinning stops or its position passes 180; clearing
		// mWasSpinning makes the reward run once per jump.
		if (!mPlayerCar.car.spinning || mPlayerCar.car.GetSpinningPos() > 180.0f)
		{
			if (mWasSpinning)
			{
				if (!mPlayerCar.car.HasCrashed && mCarPassed)
				{
					// Example: jumpEarnAmount 5 and CoinsFact 2 pay 10 coins.
					int jumpEarnings = jumpEarnAmount * mPlayerCar.CoinsFact;
					mPlayerCar.coinsCollected += jumpEarnings;
                    if(!String.IsNullOrEmpty(jumpEarnAudioId))
                    {
                        AudioController.Play(jumpEarnAudioId, transform.position, null);
                    }

					CoinsEarnedText txt = PoolManager.Pools ["Text"].Spawn (coinsEarnedText.transform).GetComponent<CoinsEarnedText>();
					txt.Init(jumpEarnings, mPlayerCar.car.meshTransform, new Vector3(0, 5, 0));

					mCarJumps.Value++;
				}

				mWasSpinning = false;
			}
		}

		if (Input.GetKeyDown (KeyCode.Space) ||
			Input.GetKeyDown (KeyCode.UpArrow) ||
			InputManager.ActiveDevice.GetControl (InputControlType.Action1).WasPressed ||
			InputManager.ActiveDevice.GetControl (InputControlType.Action3).WasPressed)
		{
			// Keys and controller buttons trigger the jump only on TV platforms and only while not
			// paused.
			if (GamePlatform.IsTV && GameSceneManager.Paused == false)
			{
				OnSwipeUp ();
			}
		}
		if (!mPlayerCar.car.spinning)
		{
			// hasAction comes back whenever the truck is not spinning; DoAction clears it.
			mPlayerCar.hasAction.Value = true;
		}
	}

	void OnCrashed()
	{
		// A crash hides the tooltip without storing the flag, so it is shown again next time.
		HideTooltip (false);
	}

	void OnSwipeUp()
	{
		DoAction ();
	}

	void DoAction()
	{
		// No jump while spinning, without an Autobahn, or after a crash.
		if (mPlayerCar.car.spinning || mPlayerCar.car.Autobahn == null || mPlayerCar.car.HasCrashed)
		{
			return;
		}

		mPlayerCar.hasAction.Value = false;
		mPlayerCar.car.spinning = true;
		mWasSpinning = true;
		mCarPassed = false;
		jumpSound.Play ();
		HideTooltip (true);
	}

	public void EnableMusic()
	{
		if (mMusicEnabled || mPlayerCar.car.HasCrashed)
		{
			return;
		}

		// Restarts at pitch 1 so an earlier fade does not carry over.
		mMusicEnabled = true;
		music.pitch = 1;
		music.Play ();
	}

	public void DisableMusic()
	{
		if (!mMusicEnabled)
		{
			return;
		}

		mMusicEnabled = false;
		music.Stop ();
	}

}
