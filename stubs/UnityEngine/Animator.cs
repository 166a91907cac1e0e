// Stand-in for UnityEngine's Animator: runs the host-built controller's states (length, animation events, trigger transitions,
// state machine behaviours); without one it remembers the state it was told to play, its bools and triggers, and the time in it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, UnscaledTime = 2 }

    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(float normalizedTime)
        {
            this.normalizedTime = normalizedTime;
        }

        /// <summary>Time in the state over its length (1 s: no clips are loaded): 1 at the end of the first loop.</summary>
        public float normalizedTime { get; }
    }

    /// <summary>An animator controller asset: states with their length, animation events and behaviours, and the
    /// transitions that triggers take. The host builds it through EngineHost.AddAnimatorState / Event / Transition.</summary>
    public sealed class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            internal string name;
            internal float length;
            internal string next;
            internal readonly List<(float time, string method, object value)> events = new List<(float time, string method, object value)>();
            internal StateMachineBehaviour[] behaviours;
        }

        internal readonly List<State> states = new List<State>();
        /// <summary>(from state or null for any state, trigger) to state.</summary>
        internal readonly List<string[]> transitions = new List<string[]>();

        internal State Find(string name) { return states.Find(st => st.name == name); }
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
        RuntimeAnimatorController.State mState;

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }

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
        public void Play(string stateName)
        {
            RuntimeAnimatorController.State state = runtimeAnimatorController != null ? runtimeAnimatorController.Find(stateName) : null;
            if (state != null)
                Enter(state);
            else
                Play(StringToHash(stateName));
        }

        public void Play(int stateNameHash)
        {
            mStateHash = stateNameHash;
            mElapsed = 0f;
            mClockMark = Clock();
        }

        /// <summary>Leaves the current state (its behaviours' OnStateExit) and enters this one from its start.</summary>
        void Enter(RuntimeAnimatorController.State state)
        {
            RuntimeAnimatorController.State old = mState;
            mState = null;
            if (old != null && old.behaviours != null)
            {
                foreach (StateMachineBehaviour b in old.behaviours)
                    b.OnStateExit(this, new AnimatorStateInfo(1f), 0);
            }
            mState = state;
            Play(StringToHash(state.name));
            if (state.behaviours != null)
            {
                foreach (StateMachineBehaviour b in state.behaviours)
                {
                    if (mState != state)
                        return;
                    b.OnStateEnter(this, new AnimatorStateInfo(0f), 0);
                }
            }
            FireEvents(-1f, 0f);
        }

        /// <summary>Each frame: the state's animation events that fall due, then a triggered transition or, at the
        /// state's end, its next state.</summary>
        void Update()
        {
            if (mState == null)
                return;
            float before = mElapsed;
            Advance();
            RuntimeAnimatorController.State state = mState;
            FireEvents(before, Mathf.Min(mElapsed, state.length));
            if (mState != state || !isActiveAndEnabled)
                return;
            foreach (string[] t in runtimeAnimatorController.transitions)
            {
                if ((t[0] == null || t[0] == state.name) && mTriggers.Remove(t[1]))
                {
                    Enter(runtimeAnimatorController.Find(t[2]));
                    return;
                }
            }
            if (state.next != null && mElapsed >= state.length)
                Enter(runtimeAnimatorController.Find(state.next));
        }

        /// <summary>Sends the events of the current state whose time lies in (from, to] to the animator's object.</summary>
        void FireEvents(float from, float to)
        {
            RuntimeAnimatorController.State state = mState;
            foreach (var e in state.events.ToArray())
            {
                if (e.time > from && e.time <= to && mState == state)
                    SendMessage(e.method, e.value, SendMessageOptions.DontRequireReceiver);
            }
        }

        public void SetBool(string name, bool value) { mBools[name] = value; }

        /// <summary>Triggers stay set until reset (no state graph is loaded to consume them).</summary>
        public void SetTrigger(string name) { mTriggers.Add(name); }

        public void ResetTrigger(string name) { mTriggers.Remove(name); }

        /// <summary>Leaves recorder playback; nothing is recorded here, so the current state runs on.</summary>
        public void StopPlayback() { }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
        {
            Advance();
            return new AnimatorStateInfo(mElapsed / (mState != null && mState.length > 0f ? mState.length : kStateLength));
        }

        /// <summary>Enabling starts over, as Unity rebinds an animator when its object is turned on: the controller's
        /// first state, or else the current state from its start.</summary>
        void OnEnable()
        {
            if (runtimeAnimatorController != null && runtimeAnimatorController.states.Count > 0)
                Enter(runtimeAnimatorController.states[0]);
            else
                Play(mStateHash);
        }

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
