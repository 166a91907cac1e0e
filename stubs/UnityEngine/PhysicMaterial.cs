// Stand-in for UnityEngine's PhysicMaterial and PhysicMaterialCombine: friction settings held for the scripts.
namespace UnityEngine
{
    public enum PhysicMaterialCombine
    {
        Average = 0,
        Multiply = 1,
        Minimum = 2,
        Maximum = 3
    }

    public class PhysicMaterial : Object
    {
        public PhysicMaterial() { }
        public PhysicMaterial(string name) { this.name = name; }

        public float staticFriction { get; set; } = 0.6f;
        public PhysicMaterialCombine frictionCombine { get; set; }
    }
}
