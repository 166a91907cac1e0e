// Stand-in for UnityEngine's WheelCollider and WheelHit: a wheel that finds the ground by a ray, rolling with its body.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct WheelHit
    {
        public Collider collider { get; set; }
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        /// <summary>Wheel surface speed minus ground speed along the wheel, over the ground speed (at least 1 m/s).</summary>
        public float forwardSlip { get; set; }
        /// <summary>Ground speed across the wheel over the ground speed (at least 1 m/s).</summary>
        public float sidewaysSlip { get; set; }
    }

    /// <summary>
    /// Seen as the box around its sphere; finds the ground by a ray down its suspension, turns with its body's speed
    /// and reports its pose.
    /// </summary>
    public class WheelCollider : Collider
    {
        private float mSpin;

        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float suspensionDistance { get; set; } = 0.3f;
        public float mass { get; set; } = 20f;
        public float brakeTorque { get; set; }
        /// <summary>Degrees about the wheel's up axis.</summary>
        public float steerAngle { get; set; }
        /// <summary>Turns per minute: rolling with the body on the ground, held at 0 while braked, slowing in the air.</summary>
        public float rpm { get; private set; }

        public override Bounds bounds => LocalSphereToWorld(center, radius);

        private float WorldRadius => radius * transform.TransformVector(Vector3.up).magnitude;

        /// <summary>The wheel's forward direction, turned by the steer angle.</summary>
        private Vector3 Forward => transform.rotation * Quaternion.Euler(0f, steerAngle, 0f) * Vector3.forward;

        /// <summary>True when the ground (a solid collider of another body or the ground plane) is within the suspension.</summary>
        public bool GetGroundHit(out WheelHit hit) => FindGround(Physics.LiveBoxes(), out hit);

        internal bool FindGround(List<ColliderBox> boxes, out WheelHit hit)
        {
            hit = new WheelHit();
            Transform t = transform;
            Vector3 origin = t.TransformPoint(center);
            Vector3 down = t.TransformDirection(Vector3.down);
            Ray ray = new Ray(origin, down);
            float reach = suspensionDistance + WorldRadius;
            Rigidbody own = attachedRigidbody;
            if (!Physics.Cast(ray, boxes, reach, false, b => b.collider is WheelCollider || (own != null && ReferenceEquals(b.body, own)), out RaycastHit best))
            {
                best.distance = float.PositiveInfinity;
            }
            if (ray.direction.y < -1e-6f)
            {
                float toGround = -origin.y / ray.direction.y;
                if (toGround >= 0f && toGround <= reach && toGround < best.distance)
                {
                    best.collider = null;
                    best.distance = toGround;
                    best.point = ray.GetPoint(toGround);
                    best.normal = Vector3.up;
                }
            }
            if (float.IsPositiveInfinity(best.distance)) return false;

            Vector3 ground = own != null ? own.GetPointVelocity(best.point) : Vector3.zero;
            Vector3 forward = Forward;
            float along = Vector3.Dot(ground, forward);
            float across = Vector3.Dot(ground, Vector3.Cross(best.normal, forward).normalized);
            float speed = Mathf.Max(ground.magnitude, 1f);
            float surface = rpm / 60f * 2f * Mathf.PI * WorldRadius;
            hit = new WheelHit
            {
                collider = best.collider,
                point = best.point,
                normal = best.normal,
                forwardSlip = (surface - along) / speed,
                sidewaysSlip = across / speed
            };
            return true;
        }

        /// <summary>
        /// The wheel's center on the ground (or hanging at full suspension in the air) and its rotation: the
        /// transform's, steered about up, spun about the axle.
        /// </summary>
        public void GetWorldPose(out Vector3 pos, out Quaternion quat)
        {
            Transform t = transform;
            Vector3 up = t.TransformDirection(Vector3.up);
            Vector3 top = t.TransformPoint(center);
            if (GetGroundHit(out WheelHit hit))
            {
                float lift = Vector3.Dot(top - hit.point, up) - WorldRadius;
                pos = top - up * Mathf.Clamp(lift, 0f, suspensionDistance);
            }
            else
                pos = top - up * suspensionDistance;
            quat = t.rotation * Quaternion.Euler(mSpin, steerAngle, 0f);
        }

        /// <summary>One physics step of the wheel's turning.</summary>
        internal void Step(float dt, List<ColliderBox> boxes)
        {
            Rigidbody body = attachedRigidbody;
            if (body == null || body.isKinematic) return;
            if (brakeTorque > 0f)
                rpm = 0f;
            else if (FindGround(boxes, out WheelHit hit))
                rpm = Vector3.Dot(body.GetPointVelocity(hit.point), Forward) / (2f * Mathf.PI * WorldRadius) * 60f;
            else
                rpm *= Mathf.Clamp01(1f - 0.5f * dt);
            mSpin = Mathf.Repeat(mSpin + rpm / 60f * 360f * dt, 360f);
        }
    }
}
