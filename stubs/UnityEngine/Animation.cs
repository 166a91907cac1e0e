// Stand-in for UnityEngine's legacy Animation, AnimationClip and AnimationState: plain holders of clips and their play state.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationClip : Object
    {
        /// <summary>Seconds; a clip with no keys has none.</summary>
        public float length { get { return 0f; } }

        /// <summary>Poses go to the object's curves; the clips here hold no curves, so nothing moves.</summary>
        public void SampleAnimation(GameObject go, float time) { }
    }

    public sealed class AnimationState
    {
        internal AnimationState(AnimationClip clip) { this.clip = clip; }

        public AnimationClip clip { get; private set; }
        public string name { get { return clip.name; } }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
    }

    public sealed class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> mStates = new List<AnimationState>();

        /// <summary>The default clip, which Play() plays.</summary>
        public AnimationClip clip { get; set; }

        /// <summary>The state of the clip of that name (the default clip's state is made on first use).</summary>
        public AnimationState this[string name]
        {
            get
            {
                foreach (AnimationState state in States())
                {
                    if (state.name == name)
                        return state;
                }
                return null;
            }
        }

        /// <summary>Plays the default clip from its state's time; false when there is none to play.</summary>
        public bool Play()
        {
            return clip != null;
        }

        public IEnumerator GetEnumerator() { return States().GetEnumerator(); }

        List<AnimationState> States()
        {
            if (clip != null && !mStates.Exists(s => s.clip == clip))
                mStates.Add(new AnimationState(clip));
            return mStates;
        }
    }
}
