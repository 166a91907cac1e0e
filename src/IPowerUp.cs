/*
 * Power-up contract: a name, a reactive float cooldown, and attachment to a car, player car and
 * rigidbody.
 */
using UnityEngine;
using UniRx;

public interface IPowerUp
{
	string GetName();

	ReactiveProperty<float> GetCooldown();
	
	void AddToCar( Car c, PlayerCar p, Rigidbody r );
}
