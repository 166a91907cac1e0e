// Stand-in for InControl's InputDevice: a controller whose controls are keyboard keys read through UnityEngine.Input.
using System.Collections.Generic;
using UnityEngine;

namespace InControl
{
    /// <summary>
    /// Key mapping of the keyboard device:
    ///   arrows             D-pad and left stick (LeftArrow = DPadLeft / LeftStickLeft, ...)
    ///   Space              Action1          Backspace  Action2 and CircleButton
    ///   X                  Action3          C          Action4
    ///   R                  RightTrigger
    ///   Escape             Back             Tab        Start
    ///   P                  Pause            O          Options
    ///   T                  TouchPadButton
    /// Keys the game itself reads (Return, W, A, D, M) are left out so one key press doesn't also count
    /// as a controller button. Any other control type is never pressed.
    /// </summary>
    public class InputDevice
    {
        readonly Dictionary<InputControlType, InputControl> mControls = new Dictionary<InputControlType, InputControl>();

        public InputDevice()
        {
            Map(InputControlType.DPadLeft, KeyCode.LeftArrow);
            Map(InputControlType.DPadRight, KeyCode.RightArrow);
            Map(InputControlType.DPadUp, KeyCode.UpArrow);
            Map(InputControlType.DPadDown, KeyCode.DownArrow);
            Map(InputControlType.LeftStickLeft, KeyCode.LeftArrow);
            Map(InputControlType.LeftStickRight, KeyCode.RightArrow);
            Map(InputControlType.LeftStickUp, KeyCode.UpArrow);
            Map(InputControlType.LeftStickDown, KeyCode.DownArrow);
            Map(InputControlType.Action1, KeyCode.Space);
            Map(InputControlType.Action2, KeyCode.Backspace);
            Map(InputControlType.CircleButton, KeyCode.Backspace);
            Map(InputControlType.Action3, KeyCode.X);
            Map(InputControlType.Action4, KeyCode.C);
            Map(InputControlType.RightTrigger, KeyCode.R);
            Map(InputControlType.Back, KeyCode.Escape);
            Map(InputControlType.Start, KeyCode.Tab);
            Map(InputControlType.Pause, KeyCode.P);
            Map(InputControlType.Options, KeyCode.O);
            Map(InputControlType.TouchPadButton, KeyCode.T);
            LeftStick = new TwoAxisInputControl(LeftStickLeft, LeftStickRight,
                GetControl(InputControlType.LeftStickUp), GetControl(InputControlType.LeftStickDown));
        }

        void Map(InputControlType type, KeyCode key) { mControls[type] = new InputControl(key); }

        public InputControl GetControl(InputControlType type)
        {
            InputControl control;
            if (!mControls.TryGetValue(type, out control))
                mControls[type] = control = new InputControl();
            return control;
        }

        public InputControl Action1 { get { return GetControl(InputControlType.Action1); } }
        public InputControl Action2 { get { return GetControl(InputControlType.Action2); } }
        public InputControl RightTrigger { get { return GetControl(InputControlType.RightTrigger); } }
        public InputControl DPadLeft { get { return GetControl(InputControlType.DPadLeft); } }
        public InputControl DPadRight { get { return GetControl(InputControlType.DPadRight); } }
        public InputControl DPadUp { get { return GetControl(InputControlType.DPadUp); } }
        public InputControl DPadDown { get { return GetControl(InputControlType.DPadDown); } }
        public InputControl LeftStickLeft { get { return GetControl(InputControlType.LeftStickLeft); } }
        public InputControl LeftStickRight { get { return GetControl(InputControlType.LeftStickRight); } }
        public TwoAxisInputControl LeftStick { get; private set; }
    }
}
