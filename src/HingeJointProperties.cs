/*
 * Holds a copy of a HingeJoint's anchor, axis, limit and break settings; CopyFromJoint fills it
 * from a joint and SetToJoint writes the same fields back.
 */
using UnityEngine;

public struct HingeJointProperties
{
    public Vector3		anchor;
    public Vector3 		axis;

    public bool			useLimits;
    public JointLimits	limits;
    
    public float		breakForce;
    public float		breakTorque;

    /// <summary>
    /// Call this on a variable, because this is a struct: called on a temporary copy, such as a
    /// list element, the copied values are lost.
    /// </summary>
    public void CopyFromJoint(HingeJoint joint)
    {
        anchor		= joint.anchor;
        axis		= joint.axis;

        useLimits	= joint.useLimits;
        limits		= joint.limits;

        breakForce	= joint.breakForce;
        breakTorque	= joint.breakTorque;
    }

    public void SetToJoint(HingeJoint joint)
    {
        joint.anchor	= anchor;
        joint.axis		= axis;

        joint.useLimits = useLimits;
        joint.limits	= limits;
        joint.breakForce	= breakForce;
        joint.breakTorque	= breakTorque;
    }
}
