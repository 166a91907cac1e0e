using UnityEngine;
using System;
using UniRx;

/// <summary>
/// The armoured player vehicle. Car gives it a shield, so it drives through traffic; every car that
/// crashes into it counts in CarsDestroyed. Explosions only wreck it once their damage adds up to
/// its armour.
/// </summary>
public class Tank : MonoBehaviour
{
	public float armour = 100000f;

	private Car mCar;
	private float mExplosionDamage;
	private ReactiveProperty<int> mCarsDestroyed = new ReactiveProperty<int>(0);

	public IObservable<int> CarsDestroyed { get { return mCarsDestroyed; } }

	void Awake()
	{
		mCar = GetComponent<Car>();
	}

	void OnSpawned()
	{
		mExplosionDamage = 0f;
		mCarsDestroyed.Value = 0;
	}

	void OnCarCrashedWithPlayer(Car car)
	{
		if (!mCar.HasCrashed)
			mCarsDestroyed.Value++;
	}

	/// <summary>
	/// Returns whether the tank is wrecked.
	/// </summary>
	public bool CrashByExplosion(float expDamage)
	{
		if (mCar.HasCrashed)
			return true;

		mExplosionDamage += expDamage;
		if (mExplosionDamage < armour)
			return false;

		mCar.Crash(0f);
		return true;
	}
}
