// Stand-in for UnityEngine's physics enums (ForceMode, RigidbodyConstraints, ...), with Unity's values.
namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Acceleration = 5,
        Impulse = 1,
        VelocityChange = 2
    }

    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionX = 2,
        FreezePositionY = 4,
        FreezePositionZ = 8,
        FreezeRotationX = 16,
        FreezeRotationY = 32,
        FreezeRotationZ = 64,
        FreezeRotation = 112,
        FreezeAll = 126
    }

    public enum RigidbodyInterpolation
    {
        None = 0,
        Interpolate = 1,
        Extrapolate = 2
    }

    /// <summary>
    /// Only Continuous is declared; Unity's enum also has Discrete, ContinuousDynamic and
    /// ContinuousSpeculative.
    /// </summary>
    public enum CollisionDetectionMode
    {
        Continuous = 1
    }

    public enum QueryTriggerInteraction
    {
        UseGlobal = 0,
        Ignore = 1,
        Collide = 2
    }
}
