/*
 * Drives a blower power-up. In each physics step it sets the car's rotation constraints from the
 * game and crash state, pushes the car with a force at the engine, and blows away bodies that
 * PowerUpBlowSensor has gathered into mBodiesInRange. Bodies in front of the engine, within
 * blowRange and blowAngleMax, get a push that weakens with distance and toward the edge of the
 * cone. Kinematic cars are crashed and damaged instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class PowerUpBlow : MonoBehaviour, IPowerUp {
  public Transform engine;
  public SphereCollider sensor;
  public float blowRange;
  public float blowForce;
  public float blowAngle;
  public float blowAngleMax;

  private PlayerCar mPlayerCar;
  public Rigidbody myRigidbody;
  public float force = 1000;
  /// <summary>
  /// PowerUpBlowSensor fills and empties this list, keeping pairs that share a body next to each
  /// other so FixedUpdate handles each body once.
  /// </summary>
  public List<ColliderBodyPair> mBodiesInRange = new List<ColliderBodyPair>();

  public struct ColliderBodyPair {
    public Collider collider;
    public Rigidbody body;
  }

  public void AddToCar(Car c, PlayerCar p, Rigidbody r) {
    mPlayerCar = p;
    myRigidbody = r;
    // The trigger sphere matches the blow range.
    sensor.radius = blowRange;
  }

  void FixedUpdate() {
    if (!GameSceneManager.GameStarted) {
      myRigidbody.constraints = RigidbodyConstraints.FreezeAll;
      return;
    }

    if (!mPlayerCar.car.HasCrashed) {
      myRigidbody.constraints = RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
    } else {
      myRigidbody.constraints = RigidbodyConstraints.None;
    }

    Vector3 engPos = engine.position;
    Vector3 engineForward = engine.TransformDirection(Vector3.forward);
    if (!mPlayerCar.car.HasCrashed) {
      Vector3 forceVector = engine.TransformVector(Vector3.back * force);
      myRigidbody.AddForceAtPosition(forceVector, engPos);
    }
    float cos = Mathf.Cos(blowAngle * Mathf.Deg2Rad);
    float cosMax = Mathf.Cos(blowAngleMax * Mathf.Deg2Rad);
    float blowRangeSqr = blowRange * blowRange;
    int count = mBodiesInRange.Count;
    Rigidbody lastBody = null;
    for (int i = 0; i < count; i++) {
      ColliderBodyPair pair = mBodiesInRange[i];
      // Skips the remaining colliders of a body already handled; this relies on the sensor's
      // grouping.
      if (pair.body != lastBody) {
        lastBody = mBodiesInRange[i].body;
        Debug.DrawLine(lastBody.position, engPos);
        Vector3 forceDir = lastBody.position - engPos;
        float sqrDist = forceDir.sqrMagnitude;
        if (sqrDist < blowRangeSqr) {
          Vector3 forceDirY = forceDir;
          forceDirY.y = 0;
          forceDirY.Normalize();
          float dot = Vector3.Dot(forceDirY, engineForward);
          float dotBackward = Vector3.Dot(forceDirY, -engineForward);
          // dotBackward < 0 keeps targets in the front half, and dot >= cosMax keeps them inside
          // the outer cone.
          if (dot >= cosMax && dotBackward < 0) {
            if (!lastBody.isKinematic) {
              float dist = Mathf.Sqrt(sqrDist);
              // Linear falloff: with blowRange 10, a body 4 away gets 0.6; with blowAngle 30 and
              // blowAngleMax 60, a direction at dot 0.68 scales that by about 0.5, to 0.3.
              float strength = 1f - dist / blowRange;
              if (dot < cos) {
                strength *= (dot - cosMax) / (cos - cosMax);
              }
              Vector3 forcePos = lastBody.position;
              forcePos.y = 0;
              // A horizontal push with a random lift of 0.1 to 0.3, applied at ground height.
              lastBody.AddForceAtPosition((forceDirY + new Vector3(0, 0.1f + 0.2f * UnityEngine.Random.value, 0)) * strength * blowForce, forcePos);
            } else {
              if (lastBody.GetComponent<Car>() != null) {
                Car car = lastBody.GetComponent<Car>();
                car.Crash(0.0f, false);
                // Steers the hit car away from the player's side and deals damage drawn from 3000
                // to 5999.
                car.SteerTo(car.Lane <= mPlayerCar.car.Lane ? -1 : 1);
                car.ApplyDamageForBody(UnityEngine.Random.Range(3000, 6000), lastBody);
              } else if(lastBody.GetComponent<CarBodyDelegate>() != null) {
                CarBodyDelegate carBody = lastBody.GetComponent<CarBodyDelegate>();
                carBody.Delegate.Crash(0.0f, false);
              }
            }
          }
        }
      }
    }
  }
  
  public UniRx.ReactiveProperty<float> GetCooldown() {
    // No cooldown value is exposed, so callers get null.
    return null;
  }

  public string GetName() {
    return "blow";
  }
}
