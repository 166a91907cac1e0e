// Stand-in for UnityEngine's Input: keys, the keyboard axes, touches and the mouse, from the host's device state.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Reads the device state that the host sets through EngineHost.SetKey / SetTouch; BeginFrame turns it into this
    /// frame's presses and releases.
    /// </summary>
    public static class Input
    {
        private static readonly HashSet<KeyCode> msHeld = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> msHeldThisFrame = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> msDown = new HashSet<KeyCode>();
        private static readonly HashSet<KeyCode> msUp = new HashSet<KeyCode>();

        private static bool msTouchPending;
        private static Touch msPendingTouch;
        private static bool msTouching;
        private static Touch msTouch;
        private static Touch[] msTouches = new Touch[0];
        private static Vector3 msMousePosition;
        private static float msLastTapEnd = float.NegativeInfinity;
        private static int msTapCount;

        internal static void SetKey(KeyCode key, bool held)
        {
            if (held) msHeld.Add(key);
            else msHeld.Remove(key);
        }

        internal static void SetTouch(Vector2 position, TouchPhase phase)
        {
            msTouchPending = true;
            msPendingTouch = new Touch { fingerId = 0, phase = phase, position = position, tapCount = 1 };
        }

        /// <summary>Called first in each frame: key edges against the last frame, and finger 0's state for this one.</summary>
        internal static void BeginFrame()
        {
            msDown.Clear();
            msUp.Clear();
            foreach (KeyCode key in msHeld)
                if (!msHeldThisFrame.Contains(key)) msDown.Add(key);
            foreach (KeyCode key in msHeldThisFrame)
                if (!msHeld.Contains(key)) msUp.Add(key);
            msHeldThisFrame.Clear();
            msHeldThisFrame.UnionWith(msHeld);

            if (msTouchPending)
            {
                Touch t = msPendingTouch;
                // A touch that begins soon after the last one ended, near it, counts as the next tap, as a device counts.
                if (t.phase == TouchPhase.Began)
                    msTapCount = Time.unscaledTime - msLastTapEnd < 0.3f && (t.position - msTouch.position).sqrMagnitude < 50f * 50f ? msTapCount + 1 : 1;
                if (t.phase == TouchPhase.Ended)
                    msLastTapEnd = Time.unscaledTime;
                t.tapCount = msTapCount;
                t.deltaPosition = msTouching && t.phase != TouchPhase.Began ? t.position - msTouch.position : Vector2.zero;
                msTouch = t;
                msTouching = true;
                msTouchPending = false;
            }
            else if (msTouching && (msTouch.phase == TouchPhase.Ended || msTouch.phase == TouchPhase.Canceled))
                msTouching = false;
            else if (msTouching)
            {
                msTouch.phase = TouchPhase.Stationary;
                msTouch.deltaPosition = Vector2.zero;
            }
            msTouches = msTouching ? new[] { msTouch } : new Touch[0];
            if (msTouching) msMousePosition = msTouch.position;
        }

        public static bool GetKey(KeyCode key) => msHeldThisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => msDown.Contains(key);
        public static bool GetKeyUp(KeyCode key) => msUp.Contains(key);

        /// <summary>"Horizontal" from Left/Right arrows and A/D, "Vertical" from Down/Up arrows and S/W: -1, 0 or 1.</summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return Axis(KeyCode.LeftArrow, KeyCode.A, KeyCode.RightArrow, KeyCode.D);
                case "Vertical": return Axis(KeyCode.DownArrow, KeyCode.S, KeyCode.UpArrow, KeyCode.W);
                default: throw new System.ArgumentException("Input Axis " + axisName + " is not setup.");
            }
        }

        private static float Axis(KeyCode neg1, KeyCode neg2, KeyCode pos1, KeyCode pos2)
        {
            float v = 0f;
            if (GetKey(neg1) || GetKey(neg2)) v -= 1f;
            if (GetKey(pos1) || GetKey(pos2)) v += 1f;
            return v;
        }

        public static bool touchSupported => true;
        public static int touchCount => msTouches.Length;
        public static Touch[] touches => (Touch[])msTouches.Clone();

        public static Touch GetTouch(int index)
        {
            if (index < 0 || index >= msTouches.Length) throw new System.ArgumentException("Index out of bounds.");
            return msTouches[index];
        }

        public static Vector3 mousePosition => msMousePosition;

        /// <summary>Button 0 is finger 0: held while it touches, down on Began, up on Ended or Canceled.</summary>
        public static bool GetMouseButton(int button) =>
            button == 0 && msTouching && msTouch.phase != TouchPhase.Ended && msTouch.phase != TouchPhase.Canceled;

        public static bool GetMouseButtonDown(int button) => button == 0 && msTouching && msTouch.phase == TouchPhase.Began;

        public static bool GetMouseButtonUp(int button) =>
            button == 0 && msTouching && (msTouch.phase == TouchPhase.Ended || msTouch.phase == TouchPhase.Canceled);
    }
}
