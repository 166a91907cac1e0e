// Stand-in for UnityEngine.EventSystems' ExecuteEvents: sends an event to the handlers on a GameObject (or up its parents).
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
    public static class ExecuteEvents
    {
        public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

        public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get; } = (h, d) => h.OnPointerEnter((PointerEventData)d);
        public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown((PointerEventData)d);
        public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp((PointerEventData)d);
        public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick((PointerEventData)d);
        public static EventFunction<IMoveHandler> moveHandler { get; } = (h, d) => h.OnMove((AxisEventData)d);
        public static EventFunction<ISubmitHandler> submitHandler { get; } = (h, d) => h.OnSubmit(d);
        public static EventFunction<ICancelHandler> cancelHandler { get; } = (h, d) => h.OnCancel(d);
        public static EventFunction<IUpdateSelectedHandler> updateSelectedHandler { get; } = (h, d) => h.OnUpdateSelected(d);

        /// <summary>Calls functor on each active handler of type T on target; true when there was one.</summary>
        public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            List<T> handlers = Handlers<T>(target);
            foreach (T handler in handlers)
            {
                // A handler that throws is logged and the event goes on, as in Unity.
                try
                {
                    functor(handler, eventData);
                }
                catch (System.Exception e)
                {
                    Debug.LogException(e);
                }
            }
            return handlers.Count > 0;
        }

        /// <summary>Sends the event to the first of root and its parents that handles it; returns that object or null.</summary>
        public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
        {
            for (Transform t = root != null ? root.transform : null; t != null; t = t.parent)
            {
                if (Execute(t.gameObject, eventData, functor))
                    return t.gameObject;
            }
            return null;
        }

        internal static List<T> Handlers<T>(GameObject target)
        {
            List<T> result = new List<T>();
            if (target == null || !target.activeInHierarchy)
                return result;
            foreach (Component component in target.GetComponents<Component>())
            {
                // Disabled behaviours get no events, as in Unity.
                Behaviour behaviour = component as Behaviour;
                if (component is T handler && (behaviour == null || behaviour.enabled))
                    result.Add(handler);
            }
            return result;
        }
    }
}
