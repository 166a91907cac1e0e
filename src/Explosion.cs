using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// A blast: it plays its sound and particles, wrecks the cars within radius (Car.CrashByExplosion),
/// pushes every body there away from its centre, damages crashed cars and sends OnExplode(this) to
/// what it hits. Force and damage fade to zero at the radius.
/// An explosion blows up on Start and removes itself effectLength seconds later; ExplodeAt does that
/// with a copy at another place. Explode blows up this object where it is.
/// </summary>
public class Explosion : MonoBehaviour
{
	public float radius = 10f;
	/// <summary>
	/// Velocity change given to a body at the centre.
	/// </summary>
	public float force = 20f;
	/// <summary>
	/// Extra upward velocity change at the centre, so cars are lifted.
	/// </summary>
	public float upwardForce = 5f;
	public float damage = 20000f;
	public string blastAudioId;
	public float effectLength = 5f;

	private float mScale = 1f;
	private bool mExploded;

	IEnumerator Start()
	{
		Explode();
		yield return new WaitForSeconds(effectLength);
		Destroy(gameObject);
	}

	/// <summary>
	/// Blows up a copy of this explosion at position, with radius, force and damage times scale.
	/// </summary>
	public void ExplodeAt(Vector3 position, float scale)
	{
		Explosion copy = Instantiate(this, position, Quaternion.identity);
		copy.mScale = scale;
		copy.mExploded = false;
		copy.transform.localScale = transform.localScale * scale;
		// The copy removes itself through Start.
		copy.Explode();
	}

	/// <summary>
	/// Once per object; later calls do nothing.
	/// </summary>
	public void Explode()
	{
		if (mExploded)
			return;
		mExploded = true;

		Vector3 center = transform.position;
		float r = radius * mScale;

		if (!string.IsNullOrEmpty(blastAudioId))
			AudioController.Play(blastAudioId, center);

		ParticleSystem[] particleSystems = GetComponentsInChildren<ParticleSystem>();
		for (int i = 0; i < particleSystems.Length; i++)
		{
			particleSystems[i].Clear();
			particleSystems[i].Play();
		}

		List<Rigidbody> bodies = new List<Rigidbody>();
		List<Car> cars = new List<Car>();
		Collider[] colliders = Physics.OverlapSphere(center, r);
		for (int i = 0; i < colliders.Length; i++)
		{
			Collider c = colliders[i];
			c.SendMessage("OnExplode", this, SendMessageOptions.DontRequireReceiver);

			Rigidbody body = c.attachedRigidbody;
			if (body == null || bodies.Contains(body))
				continue;
			bodies.Add(body);

			Car car = Car.GetCar(body);
			if (car != null && !cars.Contains(car))
			{
				cars.Add(car);
				if (!car.HasCrashed)
					car.CrashByExplosion(damage * mScale);
			}
		}

		StartCoroutine(Push(center, r, bodies));
	}

	/// <summary>
	/// A car that has just crashed gets its driving velocity back one frame later (Car.Crash), so the
	/// push waits for that and for the next physics step.
	/// </summary>
	IEnumerator Push(Vector3 center, float r, List<Rigidbody> bodies)
	{
		yield return null;
		yield return new WaitForFixedUpdate();

		for (int i = 0; i < bodies.Count; i++)
		{
			Rigidbody body = bodies[i];
			if (body == null || body.isKinematic)
				continue;

			Vector3 away = body.position - center;
			float fade = Mathf.Clamp01(1f - away.magnitude / r);
			if (fade <= 0f)
				continue;

			Vector3 dir = away.sqrMagnitude > 0.0001f ? away.normalized : Vector3.up;
			body.AddForce((dir * force + Vector3.up * upwardForce) * (fade * mScale), ForceMode.VelocityChange);

			Car car = Car.GetCar(body);
			if (car != null)
				car.ApplyExplosionDamage(damage * mScale * fade, body);
		}
	}
}
