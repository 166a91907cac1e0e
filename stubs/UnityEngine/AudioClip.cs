// Stand-in for UnityEngine's AudioClip: a sound's length.
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds: samples over frequency.</summary>
        public float length { get; private set; }

        /// <summary>A clip of lengthSamples samples per channel at frequency Hz (how the host makes its sounds).</summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.length = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }
}
