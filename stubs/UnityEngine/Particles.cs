// Stand-in for UnityEngine's ParticleSystem and legacy ParticleEmitter: plain holders of their playing/emitting state.
namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        /// <summary>True after Play until Stop.</summary>
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }

        /// <summary>Removes the live particles; none are simulated, so there are none to remove.</summary>
        public void Clear() { }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; } = true;
        public Vector3 worldVelocity { get; set; }

        /// <summary>One burst of particles; none are simulated.</summary>
        public void Emit() { }
    }
}
