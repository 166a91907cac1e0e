// Stand-in for UnityEngine's BoxCollider: a local box (center, size).
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;

        public override Bounds bounds => LocalBoxToWorld(center, size);
    }
}
