/*
 * Slows nearby traffic around the active player car. Each frame it takes the next car ahead in
 * lanes 1–3. Within 25 units, a non-truck car in the player's current or target lane is hunted and
 * its speed is eased. Every other uncrashed car in range brakes. GetCooldown returns null.
 */
using UnityEngine;

public class PowerUpMagnet : MonoBehaviour, IPowerUp {

	PlayerCar mPlayerCar;

	public void AddToCar(Car c, PlayerCar p, Rigidbody r)
	{
		mPlayerCar = p;
	}

	// Update is called once per frame
	void Update () {
		if (PlayerCar.active != null && PlayerCar.active == mPlayerCar) {
			var car = mPlayerCar.car;
			var lane = car.Lane + car.ChangingLane;
			if (!car.HasCrashed && car.Autobahn != null) {
				if (car.Lane >= 0) {
					for (int i = 1; i <= 3; i++) {
						var currentCar = car.Autobahn.GetLane (i).GetNextCar (car.BahnPosition);
						if (currentCar == null)
							continue;
						// Gap from the other car's position minus half its length to the player's
						// position plus its full length.
						var distance = currentCar.BahnPosition - currentCar.length * 0.5f - (car.BahnPosition + car.length);
						if (currentCar != null && distance < 25) {
							if (!currentCar.HasCrashed) {
								if (currentCar.Lane == lane && currentCar.GetComponent<Truck> () == null) {
									currentCar.Hunt ();
									// Example: a distance of 5 targets 1.05 times the player's
									// speed, 25 targets the car's initial speed, and 15 targets
									// halfway between them.
									float targetSpeed = Mathf.Lerp (car.speed * 1.05f, currentCar.initialSpeed, Mathf.Clamp01 ((distance - 5f) / 20f));
									currentCar.speed = Mathf.Lerp (currentCar.speed, targetSpeed, Time.deltaTime * 3);
								} else {
									currentCar.Break ();
								}
							}
						}
					}
				}
				}
			}
	}

	public UniRx.ReactiveProperty<float> GetCooldown()
	{
		return null;
	}

	public string GetName()
	{
		return "magnet";
	}
}
