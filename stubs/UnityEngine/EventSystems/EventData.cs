// Stand-in for UnityEngine.EventSystems' event data classes (base, pointer, axis) and MoveDirection.
namespace UnityEngine.EventSystems
{
    public enum MoveDirection { Left, Up, Right, Down, None }

    public abstract class AbstractEventData
    {
        protected bool m_Used;

        public virtual bool used { get { return m_Used; } }
    }

    public class BaseEventData : AbstractEventData
    {
        readonly EventSystem mEventSystem;

        public BaseEventData(EventSystem eventSystem) { mEventSystem = eventSystem; }

        /// <summary>Setting it changes the event system's selection, as a handler moving the focus does.</summary>
        public GameObject selectedObject
        {
            get { return mEventSystem != null ? mEventSystem.currentSelectedGameObject : null; }
            set { if (mEventSystem != null) mEventSystem.SetSelectedGameObject(value, this); }
        }
    }

    public class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    public class AxisEventData : BaseEventData
    {
        public AxisEventData(EventSystem eventSystem) : base(eventSystem) { }

        public Vector2 moveVector { get; set; }
        public MoveDirection moveDir { get; set; }
    }
}
