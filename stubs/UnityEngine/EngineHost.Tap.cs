// Stand-in for a player's tap: the host's part of EngineHost that sends a tap to a UI or world object.
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        /// <summary>
        /// A UI object (one with a RectTransform or an event handler) gets pointer enter, down, up and click,
        /// each sent to it or the nearest parent that handles it; the pressed object becomes the selection.
        /// A CanvasGroup that lets pointers through makes the tap reach nothing. Any other object gets
        /// OnMouseDown, OnMouseUp and OnMouseUpAsButton.
        /// </summary>
        public static void Tap(GameObject target)
        {
            bool isUI = target.GetComponent<RectTransform>() != null || ExecuteEvents.Handlers<IEventSystemHandler>(target).Count > 0;
            if (!isUI)
            {
                target.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
                target.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
                return;
            }
            if (!CanvasGroup.AllowsPointer(target.transform))
            {
                System.Console.WriteLine("[tap] " + PathOf(target.transform) + " lets pointers through; nothing was hit");
                return;
            }

            EventSystem system = EventSystem.current;
            PointerEventData data = new PointerEventData(system);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerEnterHandler);
            GameObject pressed = ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerDownHandler);
            // A Selectable selects itself when pressed; any other pressed object becomes the selection here.
            if (system != null && (pressed == null || pressed.GetComponent<Selectable>() == null))
                system.SetSelectedGameObject(pressed != null ? pressed : target, data);
            ExecuteEvents.ExecuteHierarchy(pressed != null ? pressed : target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.ExecuteHierarchy(target, data, ExecuteEvents.pointerClickHandler);
        }
    }
}
