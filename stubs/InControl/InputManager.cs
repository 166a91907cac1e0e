// Stand-in for InControl's InputManager: the active device is the one keyboard-backed InputDevice.
namespace InControl
{
    public static class InputManager
    {
        static readonly InputDevice msKeyboardDevice = new InputDevice();

        public static InputDevice ActiveDevice { get { return msKeyboardDevice; } }

        public static InputDevice ActiveControllerDevice { get { return msKeyboardDevice; } }
    }
}
