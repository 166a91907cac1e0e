using UnityEngine;
using System;
using UniRx;

/// <summary>
/// The armoured player vehicle. Car gives it a shield, so it drives through traffic; every car that
/// crashes into it counts in CarsDestroyed. Explosions don't wreck it.
/// </summary>
public class Tank : MonoBehaviour
{
	private Car mCar;
	private ReactiveProperty<int> mCarsDestroyed = new ReactiveProperty<int>(0);

	public IObservable<int> CarsDestroyed { get { return mCarsDestroyed; } }

	void Awake()
	{
		mCar = GetComponent<Car>();
	}

	void OnSpawned()
	{
		mCarsDestroyed.Value = 0;
	}

	void OnCarCrashedWithPlayer(Car car)
	{
		if (!mCar.HasCrashed)
			mCarsDestroyed.Value++;
	}

	/// <summary>
	/// Returns whether the tank is wrecked, which an explosion doesn't change.
	/// </summary>
	public bool CrashByExplosion(float expDamage)
	{
		return mCar.HasCrashed;
	}
}
