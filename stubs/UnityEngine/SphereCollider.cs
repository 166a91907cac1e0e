// Stand-in for UnityEngine's SphereCollider: a local sphere (center, radius), seen as the box around it.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;

        public override Bounds bounds => LocalSphereToWorld(center, radius);
    }
}
