// Stand-in for UnityEngine's Rigidbody: a body that PhysicsWorld moves by its velocity each physics step.
using System;

namespace UnityEngine
{
    /// <summary>Forces become velocity changes at the next step; MovePosition/MoveRotation are applied at the next step.</summary>
    public class Rigidbody : Component
    {
        /// <summary>Unity's default cap on the spin rate, radians per second.</summary>
        internal const float MaxAngularVelocity = 7f;

        private Vector3 mVelocity;
        private Vector3 mAngularVelocity;
        private bool mIsKinematic;
        internal Vector3 mPendingVelocity;
        internal Vector3 mPendingAngularVelocity;
        internal bool mHasMovePosition;
        internal Vector3 mMovePosition;
        internal bool mHasMoveRotation;
        internal Quaternion mMoveRotation;
        internal bool mSleeping;
        internal int mQuietSteps;

        public float mass { get; set; } = 1f;
        public float drag { get; set; }
        public float angularDrag { get; set; } = 0.05f;
        public bool useGravity { get; set; } = true;
        public RigidbodyConstraints constraints { get; set; }
        public RigidbodyInterpolation interpolation { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        /// <summary>Local point the body turns about and pushes act from.</summary>
        public Vector3 centerOfMass { get; set; }

        public bool isKinematic
        {
            get => mIsKinematic;
            set { mIsKinematic = value; WakeUp(); }
        }

        public Vector3 velocity
        {
            get => mVelocity;
            set { mVelocity = value; WakeUp(); }
        }

        /// <summary>Radians per second about each world axis.</summary>
        public Vector3 angularVelocity
        {
            get => mAngularVelocity;
            set { mAngularVelocity = value; WakeUp(); }
        }

        public Vector3 position
        {
            get => transform.position;
            set { transform.position = value; WakeUp(); }
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set { transform.rotation = value; WakeUp(); }
        }

        internal Vector3 WorldCenterOfMass => transform.TransformPoint(centerOfMass);

        public void MovePosition(Vector3 position)
        {
            mHasMovePosition = true;
            mMovePosition = position;
            WakeUp();
        }

        public void MoveRotation(Quaternion rot)
        {
            mHasMoveRotation = true;
            mMoveRotation = rot;
            WakeUp();
        }

        public bool IsSleeping() => mSleeping;

        public void WakeUp()
        {
            mSleeping = false;
            mQuietSteps = 0;
        }

        internal void FallAsleep()
        {
            mSleeping = true;
            mVelocity = Vector3.zero;
            mAngularVelocity = Vector3.zero;
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mIsKinematic) return;
            mPendingVelocity += VelocityChange(force, mode, mass);
            WakeUp();
        }

        /// <summary>Torque in world axes; the body's inertia is taken from the box around its colliders.</summary>
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (mIsKinematic) return;
            if (mode == ForceMode.Force || mode == ForceMode.Impulse)
            {
                Vector3 inertia = Inertia();
                torque = new Vector3(torque.x / inertia.x, torque.y / inertia.y, torque.z / inertia.z);
                mode = mode == ForceMode.Force ? ForceMode.Acceleration : ForceMode.VelocityChange;
            }
            mPendingAngularVelocity += VelocityChange(torque, mode, 1f);
            WakeUp();
        }

        /// <summary>A push at a world point: the force on the body plus the torque about its center of mass.</summary>
        public void AddForceAtPosition(Vector3 force, Vector3 position, ForceMode mode = ForceMode.Force)
        {
            AddForce(force, mode);
            AddTorque(Vector3.Cross(position - WorldCenterOfMass, force), mode);
        }

        /// <summary>Velocity of the body at a world point, its spin included.</summary>
        public Vector3 GetPointVelocity(Vector3 worldPoint) => mVelocity + Vector3.Cross(mAngularVelocity, worldPoint - WorldCenterOfMass);

        private static Vector3 VelocityChange(Vector3 v, ForceMode mode, float mass)
        {
            float dt = Time.fixedDeltaTime;
            switch (mode)
            {
                case ForceMode.Force: return v * (dt / mass);
                case ForceMode.Acceleration: return v * dt;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }

        /// <summary>The box around the body's own solid colliders (its position when it has none).</summary>
        internal Bounds ColliderBounds(out bool any)
        {
            any = false;
            Bounds b = new Bounds(transform.position, Vector3.zero);
            foreach (Collider c in GetComponentsInChildren<Collider>())
            {
                if (!c.enabled || c.isTrigger || c.attachedRigidbody != this) continue;
                if (any) b.Encapsulate(c.bounds);
                else b = c.bounds;
                any = true;
            }
            return b;
        }

        /// <summary>Moments of inertia about the world axes of a solid box the size of the colliders' box.</summary>
        private Vector3 Inertia()
        {
            Vector3 s = ColliderBounds(out bool any).size;
            if (!any) s = Vector3.one;
            float k = mass / 12f;
            return new Vector3(
                Math.Max(k * (s.y * s.y + s.z * s.z), 1e-4f),
                Math.Max(k * (s.x * s.x + s.z * s.z), 1e-4f),
                Math.Max(k * (s.x * s.x + s.y * s.y), 1e-4f));
        }

        /// <summary>Sets the velocities without waking the body (used by the physics step).</summary>
        internal void SetState(Vector3 velocity, Vector3 angularVelocity)
        {
            mVelocity = velocity;
            mAngularVelocity = angularVelocity;
        }
    }
}
