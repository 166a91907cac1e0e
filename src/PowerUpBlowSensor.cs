/*
 * Feeds PowerUpBlow's body list from a trigger on the parent. Entering non-player colliders whose
 * rigidbody is not the blower's own are inserted so that colliders of one body stay contiguous.
 * Leaving colliders are removed.
 */
using UnityEngine;

public class PowerUpBlowSensor : MonoBehaviour {
  public PowerUpBlow mBlow;
  // Use this for initialization
  void Start() {
    mBlow = transform.parent.GetComponent<PowerUpBlow>();
  }

  void OnTriggerEnter(Collider other) {
    if (other.tag == "Player") return;
    if(mBlow == null) {
      // If the parent reference is still missing, it is fetched and this entry is dropped.
      mBlow = transform.parent.GetComponent<PowerUpBlow>();
      return;
    }

    if (other == null || other.attachedRigidbody == null || other.attachedRigidbody == mBlow.myRigidbody)
      return;

    int count = mBlow.mBodiesInRange.Count;
    Rigidbody thisBody = other.attachedRigidbody;
    Rigidbody otherRigidBody = null;
    int i = 0;
    // Walks runs of equal bodies; on leaving thisBody's run it breaks so the pair lands at the end
    // of that run, and otherwise it is appended.
    for (; i < count; i++) {
      PowerUpBlow.ColliderBodyPair pair = mBlow.mBodiesInRange[i];
      if (pair.collider == other) {
        return;
      }
      if (mBlow.mBodiesInRange[i].body != otherRigidBody) {
        if (otherRigidBody == thisBody) {
          break;
        } else {
          otherRigidBody = mBlow.mBodiesInRange[i].body;
        }
      }
    }
    mBlow.mBodiesInRange.Insert(i, new PowerUpBlow.ColliderBodyPair() { collider = other, body = thisBody });
  }

  void OnTriggerExit(Collider other) {
    if (other.tag == "Player") return;
    int count = mBlow.mBodiesInRange.Count;
    for (int i = 0; i < count; i++) {
      if (mBlow.mBodiesInRange[i].collider == other) {
        // Removes the first match; the duplicate check on entry keeps each collider listed at most
        // once.
        mBlow.mBodiesInRange.RemoveAt(i);
        break;
      }
    }
  }
}
