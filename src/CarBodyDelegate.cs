using UnityEngine;

/// <summary>
/// a component for catching collision events and forward them to the car
/// </summary>
public class CarBodyDelegate : MonoBehaviour
{
	public Car Delegate;

	/// <summary>
	/// Forwards body hits to the car; without a Delegate they are dropped.
	/// </summary>
	public void OnCollisionEnter(Collision collision)
	{
		if (Delegate != null)
			Delegate.OnCollisionEnter(collision);
	}

	public void OnTriggerEnter(Collider other)
	{
		if (Delegate != null)
			Delegate.OnTriggerEnter(other);
	}
}
