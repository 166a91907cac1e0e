// Stand-in for InControl's InputControl: one button of a device, read from UnityEngine.Input's keys.
using UnityEngine;

namespace InControl
{
    public class InputControl
    {
        readonly KeyCode[] mKeys;

        /// <summary>A control held while any of the keys is held; no keys gives a control never pressed.</summary>
        public InputControl(params KeyCode[] keys) { mKeys = keys; }

        public bool IsPressed
        {
            get { foreach (KeyCode k in mKeys) if (Input.GetKey(k)) return true; return false; }
        }

        /// <summary>Pressed this frame (a key went down).</summary>
        public bool WasPressed
        {
            get { foreach (KeyCode k in mKeys) if (Input.GetKeyDown(k)) return true; return false; }
        }

        /// <summary>Released this frame (a key came up).</summary>
        public bool WasReleased
        {
            get { foreach (KeyCode k in mKeys) if (Input.GetKeyUp(k)) return true; return false; }
        }

        public float Value { get { return IsPressed ? 1f : 0f; } }
    }

    /// <summary>A stick: Value is (right - left, up - down) of its direction controls.</summary>
    public class TwoAxisInputControl
    {
        readonly InputControl mLeft, mRight, mUp, mDown;

        public TwoAxisInputControl(InputControl left, InputControl right, InputControl up, InputControl down)
        {
            mLeft = left; mRight = right; mUp = up; mDown = down;
        }

        public Vector2 Value
        {
            get { return new Vector2(mRight.Value - mLeft.Value, mUp.Value - mDown.Value); }
        }
    }
}
