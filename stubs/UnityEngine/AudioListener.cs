// Stand-in for UnityEngine's AudioListener and AudioSettings: the master volume and the audio clock.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    public sealed class AudioSettings
    {
        /// <summary>Seconds on the audio clock, which runs with unscaled game time.</summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
