// Stand-in for UnityEngine's MeshCollider: its mesh's bounds as the box (no mesh: a point at the transform).
namespace UnityEngine
{
    public class MeshCollider : Collider
    {
        public Mesh sharedMesh { get; set; }
        public bool convex { get; set; }

        public override Bounds bounds
        {
            get
            {
                if (sharedMesh == null) return base.bounds;
                Bounds local = sharedMesh.bounds;
                return LocalBoxToWorld(local.center, local.size);
            }
        }
    }
}
