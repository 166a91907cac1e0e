// Stand-in for UnityEngine's PhysicMaterial and PhysicMaterialCombine: friction settings held for the scripts.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        public float staticFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
    }
}
