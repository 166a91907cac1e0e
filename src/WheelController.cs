/*
 * Runs per-wheel ground handling on the fixed step. Each step reads the wheel collider's ground
 * hit. A material with Maximum friction combine brakes the wheel by body mass times static
 * friction. Asphalt slip beyond 0.3, at low height, starts or moves skid trail and smoke effects,
 * and any other hit ends them. If the collider hit last step becomes inactive, the car is asked to
 * despawn instead. Spawn and despawn messages toggle this processing.
 */
using System.Security.Permissions;
using System;
using UnityEngine;
using Random = UnityEngine.Random;

[RequireComponent (typeof(WheelCollider))]
public class WheelController : MonoBehaviour
{
    private WheelCollider mWheelCollider;
    private Rigidbody     mAttachedBody;
	private Collider      mLastHit;

    public Transform wheelMesh;

    private bool mSkidding;
    private SkidTrail     mSkidTrail;
    private SkidParticles mSkidParticles;

    private bool mEnabled = true;

    private static readonly float ksSlipLimit = 0.3f;
    private static readonly float ksSkidTrailOffset = 0.25f;
    private static readonly float ksMaxSkidHeight = 0.1f;

    void Awake() {
        mWheelCollider = GetComponent<WheelCollider>();

        // Disabling the component stops FixedUpdate entirely on these devices.
        if (GameSession.IsLegacyDevice()) {
            enabled = false;
        }
    }

    void OnEnable()
    {
        if (mWheelCollider != null) {
            // The body is re-read on every enable, so a re-enabled wheel picks up its current
            // rigidbody.
            mAttachedBody = mWheelCollider.attachedRigidbody;
        }
    }

    void FixedUpdate()
    {
        if (!mEnabled) {
            return;
        }

        if ((mWheelCollider == null) || (!mWheelCollider.enabled) || (mAttachedBody == null)
            || mAttachedBody.isKinematic || Autobahn.Instance == null) {
            return;
        }

        // Despawn ourselves as soon as our collider lane is not available anymore to prevent wrong physical
        // simulation state
        if ((mLastHit != null) && !mLastHit.gameObject.activeInHierarchy) {
            // Sent to this object and its parents; DontRequireReceiver avoids an error when none
            // handles it.
            SendMessageUpwards("DespawnCar", SendMessageOptions.DontRequireReceiver);
            return;
        }

        WheelHit hit = new WheelHit();
        mWheelCollider.GetGroundHit(out hit);
	    mLastHit = hit.collider;

        if (hit.collider != null && hit.collider.sharedMaterial != null && hit.collider.sharedMaterial.frictionCombine == PhysicMaterialCombine.Maximum) {
            // Example: mass 1200 and static friction 0.5 give a brake torque of 600.
            mWheelCollider.brakeTorque = mAttachedBody.mass * hit.collider.sharedMaterial.staticFriction;
        } else {
            mWheelCollider.brakeTorque = 0;
        }

        if (hit.point.y <= ksMaxSkidHeight && hit.collider != null && hit.collider.sharedMaterial == Autobahn.Instance.asphaltMaterial) {
            // Either slip counts by magnitude, so a sideways slip of -0.4 also starts a skid.
            if (Math.Abs(hit.forwardSlip) >= ksSlipLimit || Math.Abs(hit.sidewaysSlip) >= ksSlipLimit) {
                UpdateSkidTrail(hit.point);
                return;
            }
        }

        // Reached by every hit that is not skidding asphalt, including a hit on no collider.
        EndSkidTrail();
    }

    void OnSpawned() {
        mEnabled    = true;
        // Clearing the last hit stops a collider from the previous life from forcing a despawn.
        mLastHit    = null;
    }

    void OnDespawned() {
        mEnabled = false;
        EndSkidTrail();
    }

    private void UpdateSkidTrail(Vector3 pos) {
        // This point sits one wheel radius along the local up axis and anchors the smoke.
        Vector3 wheelBase = transform.TransformPoint(Vector3.up * mWheelCollider.radius);

        // update existing skid trails
        if (mSkidding) {
            if (mSkidTrail != null) {
                mSkidTrail.MoveTo(pos);
            }

            if (mSkidParticles != null) {
                mSkidParticles.MoveTo(wheelBase, mAttachedBody.rotation);
            }

            return;
        }

        // The first skidding step creates the effects; later steps only move them.
        mSkidding       = true;
        mSkidTrail      = CarEffectsManager.StartTrail(pos);
        mSkidParticles  = CarEffectsManager.StartSmoke(wheelBase, mAttachedBody.rotation);
    }

    private void EndSkidTrail() {
        // The guard makes repeated calls harmless, such as from FixedUpdate and then OnDespawned.
        if (!mSkidding) {
            return;
        }

        if (mSkidTrail != null) {
            mSkidTrail.StopTrail();
            mSkidTrail = null;
        }

        if (mSkidParticles != null) {
            mSkidParticles.StopParticles();
            mSkidParticles = null;
        }

        mSkidding = false;
    }
}
