// Stand-in for UnityEngine's Animator: remembers the state it was told to play, its bools and triggers, and the time in that state.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Time in the state over its length (1 s: no clips are loaded): 1 at the end of the first loop.</summary>
        public float normalizedTime { get; }
    }

    public sealed class Animator : Behaviour
    {
        const float kStateLength = 1f;

        readonly Dictionary<string, bool> mBools = new Dictionary<string, bool>();
        readonly HashSet<string> mTriggers = new HashSet<string>();

        int mStateHash;
        float mSpeed = 1f;
        AnimatorUpdateMode mUpdateMode = AnimatorUpdateMode.Normal;
        float mElapsed;     // seconds of state time, already scaled by speed
        float mClockMark;   // the clock reading mElapsed was last brought up to

        public float speed
        {
            get { return mSpeed; }
            set { Advance(); mSpeed = value; }
        }

        /// <summary>Normal follows Time.time, UnscaledTime follows Time.unscaledTime.</summary>
        public AnimatorUpdateMode updateMode
        {
            get { return mUpdateMode; }
            set { Advance(); mUpdateMode = value; mClockMark = Clock(); }
        }

        /// <summary>Enters the named state from its start.</summary>
        public void Play(string stateName) { Play(StringToHash(stateName)); }

        public void Play(int stateNameHash)
        {
            mStateHash = stateNameHash;
            mElapsed = 0f;
            mClockMark = Clock();
        }

        public void SetBool(string name, bool value) { mBools[name] = value; }

        public bool GetBool(string name)
        {
            bool value;
            return mBools.TryGetValue(name, out value) && value;
        }

        /// <summary>Triggers stay set until reset (no state graph is loaded to consume them).</summary>
        public void SetTrigger(string name) { mTriggers.Add(name); }
        public void ResetTrigger(string name) { mTriggers.Remove(name); }

        /// <summary>Leaves recorder playback; nothing is recorded here, so the current state runs on.</summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo(mElapsed / kStateLength);
        }

        /// <summary>Enabling restarts the current state, as Unity rebinds an animator when its object is turned on.</summary>
        void OnEnable() { Play(mStateHash); }

        float Clock() { return mUpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time; }

        void Advance()
        {
            float now = Clock();
            mElapsed += (now - mClockMark) * mSpeed;
            mClockMark = now;
        }

        /// <summary>The same hash for the same name.</summary>
        static int StringToHash(string name)
        {
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name)
                    hash = (hash ^ c) * 16777619;
                return hash;
            }
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }
}
