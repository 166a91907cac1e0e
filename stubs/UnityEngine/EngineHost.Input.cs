// Stand-in for the device under UnityEngine's Input: the host sets held keys and finger 0 here.
namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>Holds or releases a key; Input.GetKeyDown is true on the first frame it is held.</summary>
        public static void SetKey(KeyCode key, bool held) => Input.SetKey(key, held);

        /// <summary>
        /// Finger 0 for the next frame. An Ended or Canceled touch is gone the frame after; a touch not set again
        /// stays where it is as Stationary. Mouse button 0 and the mouse position follow finger 0.
        /// </summary>
        public static void SetTouch(Vector2 position, TouchPhase phase) => Input.SetTouch(position, phase);
    }
}
