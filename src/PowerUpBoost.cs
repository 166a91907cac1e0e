/*
 * Nitro boost power-up. FireNitro is reached by key or controller input and by DoAction,
 * double-tap or swipe-up messages. It takes speed control from PlayerCar and starts a boost that
 * Update drives in two phases: the car accelerates until it is clamped at mNitroMaxSpeed for
 * mNitroMaxSpeedDuration, then decelerates below the player's controlled speed, when control
 * returns and coins are paid if the car is intact. A coroutine refills mCooldown from 0 to 1 after
 * each boost, and a trail object carrying the wheel objects follows the car until it is left
 * behind.
 */
using System.Collections;
using UnityEngine;

public class PowerUpBoost : MonoBehaviour, IPowerUp {
  private Car mCar;
  private PlayerCar mPlayerCar;
  private Rigidbody mRigidBody;
  private bool mNitroEffectActive;
  private bool mNitroActive;
  private float mNitroMaxSpeedTime;
  /// <summary>
  /// Drops to 0 on firing and climbs back to 1 in RefillCooldown; it is exposed through
  /// GetCooldown.
  /// </summary>
  private UniRx.ReactiveProperty<float> mCooldown = new UniRx.ReactiveProperty<float>(1f);
  private float mNitroEffectMinSpeed = 5f;
  private float mNitroAcceleration = 200f;
  private float mNitroDecceleration = 150f;
  private float mNitroMaxSpeed = 180;
  private float mNitroMaxSpeedDuration = 0.1f;
  private Vector3 mNitroTrailLStartPos;
  private Vector3 mNitroTrailRStartPos;
  private Quaternion mNitroTrailLStartRot;
  private Quaternion mNitroTrailRStartRot;
  private GameObject mNitroTrail;

  public GameObject leftWheel;
  public GameObject rightWheel;
  public ParticleSystem nitroSmoke;
  public Explosion crashExplosion;
  public AudioSource boostSound;

  public int boostEarnAmount;
  public string boostEarnAudioID;
  public CoinsEarnedEffect coinsEarnedEffect;

  public void AddToCar(Car car, PlayerCar playerCar, Rigidbody rigidBody) {
    mCar = car;
    mPlayerCar = playerCar;
    mRigidBody = rigidBody;
    mNitroTrail = new GameObject("NitroTrail");
    mNitroTrail.transform.SetParent(transform);
    mNitroTrail.transform.localPosition = Vector3.zero;
    if (leftWheel != null)
      leftWheel.transform.SetParent(mNitroTrail.transform, true);
    if (rightWheel != null)
      rightWheel.transform.SetParent(mNitroTrail.transform, true);
    mNitroTrail.SetActive(false);

    // Makes the HUD show the action button for this power-up.
    mPlayerCar.hasAction.Value = true;
  }

  void Update() {
    if (mNitroActive) {
      if (mNitroMaxSpeedTime < mNitroMaxSpeedDuration) {
        mCar.speed += mNitroAcceleration * TimeManager.deltaTime;
        // From speed 100 at 200 per second, the cap of 180 is reached after 0.4 s; each frame at
        // the cap adds to mNitroMaxSpeedTime, and the trail is unparented so it stays behind in
        // the world.
        if (mCar.speed > mNitroMaxSpeed) {
          mNitroMaxSpeedTime += TimeManager.deltaTime;
          mCar.speed = mNitroMaxSpeed;
          mNitroTrail.transform.SetParent(null, true);
        }
      } else {
        mCar.speed -= mNitroDecceleration * TimeManager.deltaTime;
        // From 180 at 150 per second, a controlled speed of 120 is reached after 0.4 s.
        if (mCar.speed < mPlayerCar.ControlledSpeed) {
          mPlayerCar.EnableSpeedControl();
          CrashCamController.Instance.target = null;
          mNitroActive = false;
          if (!mCar.HasCrashed) {
            nitroSmoke.Stop();
            AchievementManager.UnlockAchievement("BoostPro");

            // Earn Coins
            int coinsEarned = boostEarnAmount * mPlayerCar.CoinsFact;
            // The reward scales with the player's coin factor.
            mPlayerCar.coinsCollected = (ELong)((int)mPlayerCar.coinsCollected + coinsEarned);

            if (!string.IsNullOrEmpty(boostEarnAudioID)) {
              AudioController.Play(boostEarnAudioID, transform.position, null);
            }
          }
        }
      }
    }
    // A crashed car leaves its trail where it is.
    if (mCar.HasCrashed) {
      mNitroTrail.transform.SetParent(null, true);
    }

    if (mNitroEffectActive) {
      // Compares squares to avoid a square root; the smoke stops below 5 units per second.
      if (mRigidBody.velocity.sqrMagnitude < mNitroEffectMinSpeed * mNitroEffectMinSpeed) {
        nitroSmoke.Stop();
        mNitroEffectActive = false;
      }
    }

    if ((Input.GetKeyDown(KeyCode.M) || (GamePlatform.IsTV && 
        (InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasPressed || 
        InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action3).WasPressed ||
          Input.GetKeyDown(KeyCode.UpArrow) ||
         InControl.InputManager.ActiveControllerDevice.RightTrigger.WasPressed)))
        && !GameSceneManager.Paused) {
      FireNitro();
    }
  }

  void DoAction() {
    FireNitro();
  }

  void HandleDoubleTap() {
    FireNitro();
  }

  void OnSwipeUp() {
    FireNitro();
  }

  public void FireNitro() {
    if (mPlayerCar == null ||
        mPlayerCar != PlayerCar.active ||
        !GameSceneManager.GameStarted ||
        mPlayerCar.car.Autobahn == null) return;
    // Refusing a boost while one runs keeps the phases from restarting in the middle of
    // deceleration.
    if (mCar.HasCrashed || mCar.tankMode || mNitroActive) return;

    CrashCamController.Instance.target = mCar.meshTransform;

    mNitroActive = true;
    mNitroEffectActive = true;

    mNitroTrail.transform.SetParent(this.transform);
    mNitroTrail.transform.localPosition = Vector3.zero;
    mNitroTrail.transform.localRotation = Quaternion.identity;
    mNitroTrail.SetActive(true);

    nitroSmoke.Play();
    if (boostSound != null)
      boostSound.Play();
    mNitroMaxSpeedTime = 0f;
    mCooldown.Value = 0f;
    mPlayerCar.DisableSpeedControl();

    // A refill still running from the last boost would add to the same value.
    StopAllCoroutines();
    // mNitroMaxSpeedTime was just zeroed, so the refill lasts about 2 seconds and adds deltaTime /
    // 2 each frame.
    StartCoroutine(RefillCooldown(mNitroMaxSpeedTime + 2));
  }

  void OnCrashed() {
    // Only a crash during a boost spawns the explosion, which is parented to the car.
    if (crashExplosion == null || !mNitroActive)
      return;
    Explosion explosion = Instantiate(crashExplosion, transform.position, Quaternion.identity);
    explosion.transform.parent = this.transform;
  }

  IEnumerator RefillCooldown(float timeTillFinished = 0.5f) {
    mCooldown.Value = 0;
    while (mCooldown.Value < 1f) {
      // The loop ends on the first frame the value reaches 1 or more.
      mCooldown.Value += TimeManager.deltaTime * 1f / timeTillFinished;
      yield return null;
    }
    yield break;
  }

  public UniRx.ReactiveProperty<float> GetCooldown() {
    return mCooldown;
  }

  public string GetName() {
    return "boost";
  }
}
