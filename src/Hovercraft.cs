/*
 * Drives a hovercraft player vehicle and blows nearby bodies away from it in each physics step. A
 * sensor child fills mBodiesInRange with collider and body pairs, grouped by body. FixedUpdate
 * spins the propellers, sets rigidbody constraints from game and crash state, and pushes the craft
 * with engine thrust until it crashes. It then pushes each body inside a cone ahead of the engine,
 * with the force fading over distance and angle.
 */
using UnityEngine;
using System.Collections.Generic;

public class Hovercraft : MonoBehaviour {

    public Transform engine;
    public SphereCollider sensor;
    public float blowRange;
    public float blowForce;
    public float blowAngle;
    public float blowAngleMax;

	public struct ColliderBodyPair
	{
		public Collider		collider;
		public Rigidbody	body;
	}

    public float force = 1000.0f;
    public float propellorRotationSpeed = 1.0f;
    private PlayerCar mPlayerCar;
    public Rigidbody mRigidbody;
    public GameObject propellorLeft;
    public GameObject propellorRight;
    public GameObject flowDirectionLeft;
    public GameObject flowDirectionRight;
    public float flowDirection;

	public List<ColliderBodyPair> mBodiesInRange = new List<ColliderBodyPair>();


    // Use this for initialization
    void Awake()
    {
        mPlayerCar = GetComponent<PlayerCar>();
        mRigidbody = GetComponent<Rigidbody>();
        // The trigger radius comes from blowRange, but FixedUpdate still checks the real distance
        // from the engine.
        sensor.radius = blowRange;
        if (MainMenu.hasTestDrive)
        {
            mPlayerCar.car.meshTransform.gameObject.SetActive(false);
        }
    }

    void rotatePropellor()
    {
    }

	void FixedUpdate()
	{
		propellorLeft.transform.Rotate(0, 0, propellorRotationSpeed);
		propellorRight.transform.Rotate(0, 0, propellorRotationSpeed);

        if (MainMenu.CrateAnimStarted)
        {
            mPlayerCar.car.meshTransform.gameObject.SetActive(true);
        }

		if (!GameSceneManager.GameStarted)
		{
			// Before the game starts the body is fully frozen, and there is no thrust or blowing.
			mRigidbody.constraints = RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotation;
			return;
		}

		if (!mPlayerCar.car.HasCrashed)
		{
			// While driving, only pitch and roll are locked, leaving yaw and movement free; after
			// a crash nothing is locked.
			mRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
		}
		else
		{
			mRigidbody.constraints = RigidbodyConstraints.None;
		}

		Vector3 pos = engine.position;
		Vector3 zdir = engine.TransformDirection(Vector3.forward);

        if (!mPlayerCar.car.HasCrashed)
        {
            // Thrust points along the engine's local back axis; TransformVector also scales it by
            // the engine's scale.
            Vector3 vec = engine.TransformVector(Vector3.back * force);
            GetComponent<Rigidbody>().AddForceAtPosition(vec, pos);
        }

		// Cosines of the inner and outer cone angles: blowAngle 30 and blowAngleMax 60 give 0.866
		// and 0.5.
		float costh  = Mathf.Cos(blowAngle * Mathf.Deg2Rad);
		float costhm = Mathf.Cos(blowAngleMax * Mathf.Deg2Rad);

		float sqrBlowRange = blowRange * blowRange;

		int bodyCount = mBodiesInRange.Count;
		Rigidbody lastBody = null;

		for (int i = 0; i < bodyCount; i++)
		{
			ColliderBodyPair cbp = mBodiesInRange[i];
			// Colliders of one body are next to each other in the list, so comparing with the
			// previous body pushes each body once per step.
			if (cbp.body != lastBody)
			{
				lastBody = mBodiesInRange[i].body;

				Debug.DrawLine(lastBody.position, pos);

				// vector from engine to body
				Vector3 epos = lastBody.position - pos;

				// find distance from body
				float sqrDist = epos.sqrMagnitude;
				if (sqrDist < sqrBlowRange)
				{
					// calc dot product
					Vector3 n = epos;
					n.y = 0;
					n.Normalize();
				
					float cosp = Vector3.Dot(n, zdir);
					float cosn = Vector3.Dot(n, -zdir);

					// cosn is always -cosp, so the second test only demands that the body lies in
					// front; the first keeps it within blowAngleMax of the engine's forward axis.
					if ((cosp >= costhm) && (cosn < 0))
					{
						if (!lastBody.isKinematic)
						{
							float dist = Mathf.Sqrt(sqrDist);
							// Linear falloff: blowRange 10 and a distance of 4 give a factor of
							// 0.6.
							float factor = 1 - (dist / blowRange);
							// even further away if angle < costh
							if (cosp < costh)
							{
								// Between the two angles the factor fades to zero: with the
								// cosines above, cosp 0.683 halves it, from 0.6 to 0.3.
								factor *= (cosp - costhm) / (costh - costhm);
							}

							Vector3 bodypos = lastBody.position;
							bodypos.y = 0;

							// Pushes along the flat direction plus a random lift of 0.1 to 0.3, at
							// the body's position with y set to zero.
							lastBody.AddForceAtPosition(
								(n + new Vector3(0, 0.1f + 0.2f * UnityEngine.Random.value, 0))
								* factor * blowForce,
								bodypos);
						}
                        else if(lastBody.GetComponent<Car>() != null)
                        {
                            // A kinematic traffic car is crashed, steered to -1 when its lane is
                            // at or below the player's and to 1 otherwise, and damaged by 3000 to
                            // 5999.
                            var car = lastBody.GetComponent<Car>();
                            car.Crash(0, false);
                            var lane = car.Lane <= mPlayerCar.car.Lane ? -1 : 1;
                            car.SteerTo(lane);
                            car.ApplyDamageForBody(UnityEngine.Random.Range(3000, 6000), lastBody);
                        }
                        else if(lastBody.GetComponent<CarBodyDelegate>() != null)
                        {
                            var cbd = lastBody.GetComponent<CarBodyDelegate>();
                            cbd.Delegate.Crash(0, false);
                        }
					}
				}
			}
		}
    }
}
