// Stand-in for UnityEngine's Collision and ContactPoint: what OnCollisionEnter/Exit receive, seen from the receiver.
namespace UnityEngine
{
    public struct ContactPoint
    {
        internal ContactPoint(Vector3 point, Vector3 normal, Collider thisCollider, Collider otherCollider, float separation)
        {
            this.point = point;
            this.normal = normal;
            this.thisCollider = thisCollider;
            this.otherCollider = otherCollider;
            this.separation = separation;
        }

        public Vector3 point { get; }
        /// <summary>Points from the other collider toward this one.</summary>
        public Vector3 normal { get; }
        public Collider thisCollider { get; }
        public Collider otherCollider { get; }
        /// <summary>Negative while the colliders overlap: minus the depth.</summary>
        public float separation { get; }
    }

    public class Collision
    {
        internal Collision(Collider other, Vector3 relativeVelocity, ContactPoint[] contacts)
        {
            collider = other;
            rigidbody = other.attachedRigidbody;
            this.relativeVelocity = relativeVelocity;
            this.contacts = contacts;
        }

        /// <summary>The other collider.</summary>
        public Collider collider { get; }
        /// <summary>The other collider's body, or null.</summary>
        public Rigidbody rigidbody { get; }
        /// <summary>The other side's velocity minus the receiver's, at the contact.</summary>
        public Vector3 relativeVelocity { get; }
        public ContactPoint[] contacts { get; }
        /// <summary>The other body's object, else the other collider's.</summary>
        public GameObject gameObject => rigidbody != null ? rigidbody.gameObject : collider.gameObject;
        public Transform transform => gameObject.transform;
    }
}
