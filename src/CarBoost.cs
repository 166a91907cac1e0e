using UnityEngine;

/// <summary>
/// Nitro of a sports car the Hackervan has taken over. The action speeds the car up to maxSpeed with
/// smoke, sound and trail, holds it there for maxSpeedDuration seconds and slows it back to the
/// player's controlled speed, after which the action is offered again. A crash while boosting sets off
/// crashExplosion. Hackervan fills the fields and calls Awake again.
/// </summary>
public class CarBoost : MonoBehaviour
{
	public Explosion crashExplosion;
	public AudioSource nitroAudio;
	public ParticleSystem nitroSmoke;
	public GameObject nitroTrail;

	public float acceleration = 200f;
	public float deceleration = 150f;
	public float maxSpeed = 180f;
	public float maxSpeedDuration = 0.1f;

	private Car mCar;
	private PlayerCar mPlayerCar;
	private bool mActive;
	private float mMaxSpeedTime;

	public void Awake()
	{
		mCar = GetComponent<Car>();
		mPlayerCar = GetComponent<PlayerCar>();
		mActive = false;
		SetEffects(false);
	}

	void DoAction()
	{
		FireNitro();
	}

	void HandleDoubleTap()
	{
		FireNitro();
	}

	void OnSwipeUp()
	{
		FireNitro();
	}

	void FireNitro()
	{
		if (mCar == null || mPlayerCar == null || mActive || mCar.HasCrashed || !GameSceneManager.GameStarted)
			return;

		mActive = true;
		mMaxSpeedTime = 0f;
		mPlayerCar.DisableSpeedControl();
		mPlayerCar.hasAction.Value = false;
		SetEffects(true);
	}

	void Update()
	{
		if (!mActive)
			return;

		float dt = TimeManager.deltaTime;
		if (mMaxSpeedTime < maxSpeedDuration)
		{
			mCar.speed += acceleration * dt;
			if (mCar.speed >= maxSpeed)
			{
				mCar.speed = maxSpeed;
				mMaxSpeedTime += dt;
			}
		}
		else
		{
			mCar.speed -= deceleration * dt;
			if (mCar.speed < mPlayerCar.ControlledSpeed)
			{
				mPlayerCar.EnableSpeedControl();
				mActive = false;
				SetEffects(false);
				mPlayerCar.hasAction.Value = true;
			}
		}
	}

	void OnCrashed()
	{
		if (!mActive)
			return;

		mActive = false;
		SetEffects(false);
		if (crashExplosion != null)
		{
			Explosion explosion = Instantiate(crashExplosion, transform.position, Quaternion.identity);
			explosion.transform.parent = transform;
		}
	}

	void SetEffects(bool on)
	{
		if (nitroTrail != null)
			nitroTrail.SetActive(on);

		if (nitroSmoke != null)
		{
			if (on)
				nitroSmoke.Play();
			else
				nitroSmoke.Stop();
		}

		if (nitroAudio != null)
		{
			if (on)
				nitroAudio.Play();
			else
				nitroAudio.Stop();
		}
	}
}
