// Stand-in for UnityEngine's Joint, HingeJoint and JointLimits: joint settings held on the component.
namespace UnityEngine
{
    public struct JointLimits { }

    /// <summary>The plain physics of this stand-in moves bodies on their own; joints do not pull them together.</summary>
    public class Joint : Component
    {
        public Rigidbody connectedBody { get; set; }
        public Vector3 anchor { get; set; }
        public Vector3 axis { get; set; } = Vector3.right;
        public float breakForce { get; set; } = Mathf.Infinity;
        public float breakTorque { get; set; } = Mathf.Infinity;
    }

    public class HingeJoint : Joint
    {
        public bool useLimits { get; set; }
        public JointLimits limits { get; set; }
    }
}
