// Stand-in for UnityEngine's Collider: a shape seen as its world box, with its body, trigger flag and material.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public PhysicMaterial sharedMaterial { get; set; }

        /// <summary>The Rigidbody on this object or the nearest parent that has one.</summary>
        public Rigidbody attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody body = t.GetComponent<Rigidbody>();
                    if (body != null) return body;
                }
                return null;
            }
        }

        /// <summary>The world axis-aligned box around the shape.</summary>
        public virtual Bounds bounds => new Bounds(transform.position, Vector3.zero);

        /// <summary>A local box (center, size) turned into the world box around it by the transform.</summary>
        internal Bounds LocalBoxToWorld(Vector3 center, Vector3 size)
        {
            Transform t = transform;
            Vector3 h = size * 0.5f;
            Vector3 ax = t.TransformVector(new Vector3(h.x, 0f, 0f));
            Vector3 ay = t.TransformVector(new Vector3(0f, h.y, 0f));
            Vector3 az = t.TransformVector(new Vector3(0f, 0f, h.z));
            Vector3 extents = new Vector3(
                Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x),
                Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y),
                Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
            return new Bounds(t.TransformPoint(center), extents * 2f);
        }

        /// <summary>A local sphere turned into the world box around it (radius scaled by the largest axis scale).</summary>
        internal Bounds LocalSphereToWorld(Vector3 center, float radius)
        {
            Transform t = transform;
            float scale = Mathf.Max(t.TransformVector(Vector3.right).magnitude,
                Mathf.Max(t.TransformVector(Vector3.up).magnitude, t.TransformVector(Vector3.forward).magnitude));
            float r = Mathf.Abs(radius) * scale;
            return new Bounds(t.TransformPoint(center), new Vector3(r, r, r) * 2f);
        }
    }
}
