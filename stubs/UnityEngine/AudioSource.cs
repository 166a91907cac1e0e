// Stand-in for UnityEngine's AudioSource: its settings, a played clip printed, and isPlaying from Play (or PlayScheduled) until Stop or the clip's end.
namespace UnityEngine
{
    public enum AudioVelocityUpdateMode { Dynamic = 2 }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] bool m_PlayOnAwake = true;

        bool mPlaying;
        double mStartTime;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public int priority { get; set; } = 128;
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public bool ignoreListenerPause { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>
        /// From Play until Stop, or until the clip has run out (its length over the pitch, on the audio clock);
        /// a looping source plays on. A source with no clip does not play.
        /// </summary>
        public bool isPlaying
        {
            get
            {
                if (!mPlaying || clip == null)
                    return false;
                if (loop || pitch == 0f)
                    return true;
                return AudioSettings.dspTime < mStartTime + clip.length / Mathf.Abs(pitch);
            }
        }

        public void Play() { PlayScheduled(AudioSettings.dspTime); }

        /// <summary>Starts at the given audio-clock time; it counts as playing from the call on. A clip prints "[sound] name".</summary>
        public void PlayScheduled(double time)
        {
            if (clip != null)
                System.Console.WriteLine("[sound] " + clip.name);
            mPlaying = true;
            mStartTime = time;
        }

        public void Stop() { mPlaying = false; }

        void OnEnable()
        {
            if (m_PlayOnAwake && clip != null)
                Play();
        }

        void OnDisable() { Stop(); }
    }
}
