/*
 * Moves the transform in a straight line at a speed that quadratic drag lowers each frame. Motion
 * starts with SetVelocity and stops on despawn.
 */
using UnityEngine;

public class VelocityAnimator : MonoBehaviour {

    bool mEnabled;
    float mVelocity;
    Vector3 mVelocityDir;
    float mAirResistance;

    void Update() {
        if (!mEnabled) return;

        if (mVelocity > Mathf.Epsilon) {
            transform.Translate(mVelocityDir * mVelocity * Time.deltaTime, Space.World);
            if(mAirResistance > 0) {
                // For example, speed 10, resistance 0.1 and frame time 0.02 remove 0.2, leaving
                // 9.8.
                var deceleration = mVelocity * mVelocity * Time.deltaTime * mAirResistance;
                mVelocity -= deceleration;
            }
        }
    }

    void OnDespawned() {
        mEnabled = false;
    }

    public void SetVelocity(Vector3 velocity, float airResistance) {
        mEnabled = true;
        mVelocity = velocity.magnitude;
        // A zero velocity keeps the old direction, but Update will not move anything.
        if (mVelocity > Mathf.Epsilon)
            mVelocityDir = velocity / mVelocity;
        mAirResistance = airResistance;
    }
}
