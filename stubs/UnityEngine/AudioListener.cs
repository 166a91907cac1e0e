// Stand-in for UnityEngine's AudioListener and AudioSettings: the master volume (printed when it changes) and the audio clock.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
        static float msVolume = 1f;

        /// <summary>The master volume; a change prints "[sound] volume v".</summary>
        public static float volume
        {
            get { return msVolume; }
            set
            {
                if (value == msVolume)
                    return;
                msVolume = value;
                System.Console.WriteLine("[sound] volume " + value.ToString(System.Globalization.CultureInfo.InvariantCulture));
            }
        }
    }

    public sealed class AudioSettings
    {
        /// <summary>Seconds on the audio clock, which runs with unscaled game time.</summary>
        public static double dspTime { get { return Time.unscaledTime; } }
    }
}
