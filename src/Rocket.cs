/*
 * Moves a rocket straight ahead each frame, turned to face its target if one is set. It ray-casts
 * the step it just took, explodes at the nearest surface hit and destroys itself.
 */
using UnityEngine;

public class Rocket : MonoBehaviour
{
    public float speed = 100;
    public float maxRotationSpeed = 360;
    public float radius = 0.075f;

    [System.NonSerialized]
    public Transform target;
    public Explosion explosion;

    private bool mExploded;
    private RaycastHit[] mContactBuffer = new RaycastHit[8];

    void Update()
    {
        if (target != null)
        {
            Vector3 targetDir = (target.position - transform.position);
            Quaternion rot = Quaternion.LookRotation(targetDir);

            transform.rotation = rot;
        }

        float dt = TimeManager.deltaTime;
        // A zero step would make posDist 0 and divide by zero in the ray direction, so paused
        // frames skip movement.
        if (dt < Mathf.Epsilon)
            return;

        Vector3 lastPos = transform.position;
        transform.Translate(0, 0, speed * dt, Space.Self);
        Vector3 curPos = transform.position;

        Vector3 posDiff = curPos - lastPos;
        float posDist = posDiff.magnitude;
        Ray ray = new Ray(lastPos, posDiff / posDist);

        if (mExploded)
            return;

        // Casting from the last to the current position over the step length catches surfaces
        // passed between frames.
        int hitCount = Physics.RaycastNonAlloc(ray, mContactBuffer, posDist, Physics.AllLayers, QueryTriggerInteraction.Ignore);
        // Any hit ends the rocket, at the nearest one. The buffer holds up to 8 hits in no
        // guaranteed order.
        int nearest = 0;
        for (int i = 1; i < hitCount; ++i)
        {
            if (mContactBuffer[i].distance < mContactBuffer[nearest].distance)
                nearest = i;
        }
        // Any hitCount above zero gives one explosion, at the nearest hit.
        for (int i = hitCount - 1; i >= 0; --i)
        {
            mExploded = true;

            explosion.ExplodeAt(mContactBuffer[nearest].point, 1f);

            Destroy(gameObject);
            return;
        }
    }
}
