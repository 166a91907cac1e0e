// Stand-in for InControl's InputControlType: the controls a device can have.
namespace InControl
{
    public enum InputControlType
    {
        LeftStickUp = 1, LeftStickDown, LeftStickLeft, LeftStickRight,
        DPadUp, DPadDown, DPadLeft, DPadRight,
        Action1, Action2, Action3, Action4,
        RightTrigger,
        Back, Start, Pause, Options,
        CircleButton, TouchPadButton
    }
}
