/*
 * Breaks glass once, when touched by a trigger collider that is not decor or a sensor, or when it
 * gets an explosion message. Breaking spawns a pooled particle effect driven by the hitter's
 * velocity, plays a positional sound and hides the renderer. OnSpawned re-arms it when the pool
 * reuses the object.
 */
using UnityEngine;

public class BreakableGlass : MonoBehaviour
{
    public ParticleSystem breakEffect;
    public string audioId;

    private bool mCrashed = false;

    /// <summary>
    /// Speed given to the effect on an explosion, pointing away from the explosion centre.
    /// </summary>
    private float kExpVelocity = 50.0f;

    private float kAirResistance = 0.05f;

    private void OnSpawned()
    {
        mCrashed = false;

        GetComponent<Renderer>().enabled = true;
    }

    private void DoBreak(Vector3 vel)
    {
        if (mCrashed)
        {
            return;
        }

        Transform mytrans = GetComponent<Transform>();
        Vector3 p = mytrans.position;

        if (breakEffect != null)
        {
            // The effect's rotation combines the glass's rotation with the effect prefab's local
            // rotation.
            ParticleSystem ef = Autobahn.Instance.ShurikenPool.Spawn(breakEffect, p, mytrans.rotation * breakEffect.transform.localRotation);

            if (ef != null)
            {
                VelocityAnimator animator = ef.GetComponent<VelocityAnimator>();

                if (animator != null)
                {
                    animator.SetVelocity(vel, kAirResistance);
                }
            }
        }

        AudioController.Play(audioId, p, null);

        // Only the renderer is hidden; mCrashed stops any later hit from breaking it again.
        GetComponent<Renderer>().enabled = false;

        mCrashed = true;
    }

    private void OnTriggerEnter(Collider col)
    {
        if (mCrashed)
        {
            return;
        }

        if (col.CompareTag(Tags.Decor) || col.CompareTag("Sensor"))
        {
            return;
        }

        // A collider without a rigidbody gives zero velocity.
        Vector3 velocity = Vector3.zero;

        if (col != null && col.attachedRigidbody != null)
        {
            velocity = col.attachedRigidbody.velocity;
        }

        DoBreak(velocity);
    }

    private void OnExplode(Explosion exp)
    {
        if (mCrashed)
        {
            return;
        }

        Vector3 velocity = (transform.position - exp.transform.position).normalized * kExpVelocity;

        DoBreak(velocity);
    }
}
