// Stand-in for UnityEngine.Audio's mixer group and snapshot: plain holders; TransitionTo makes a snapshot the active one.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>The snapshot most recently transitioned to.</summary>
        internal static AudioMixerSnapshot Active { get; private set; }

        public void TransitionTo(float timeToReach) { Active = this; }
    }
}
