// Stand-in for UnityEngine.EventSystems' input modules (base, pointer, standalone, touch): they turn input into UI events.
namespace UnityEngine.EventSystems
{
    public abstract class BaseInputModule : UIBehaviour
    {
        protected EventSystem eventSystem { get { return GetComponent<EventSystem>(); } }

        public abstract void Process();
        public virtual void UpdateModule() { }
        public virtual bool IsModuleSupported() { return true; }
        public virtual bool ShouldActivateModule() { return IsActive(); }
        public virtual void ActivateModule() { }
        public virtual void DeactivateModule() { }

        protected virtual BaseEventData GetBaseEventData()
        {
            return new BaseEventData(eventSystem);
        }

        /// <summary>An axis event whose direction is the dominant axis of (x, y), or None inside the dead zone.</summary>
        protected virtual AxisEventData GetAxisEventData(float x, float y, float moveDeadZone)
        {
            AxisEventData data = new AxisEventData(eventSystem);
            data.moveVector = new Vector2(x, y);
            if (new Vector2(x, y).sqrMagnitude < moveDeadZone * moveDeadZone)
                data.moveDir = MoveDirection.None;
            else if (Mathf.Abs(x) > Mathf.Abs(y))
                data.moveDir = x > 0 ? MoveDirection.Right : MoveDirection.Left;
            else
                data.moveDir = y > 0 ? MoveDirection.Up : MoveDirection.Down;
            return data;
        }

        /// <summary>Keeps the current selection, or else selects the event system's first selected object.</summary>
        internal void SelectCurrentOrFirst()
        {
            EventSystem system = eventSystem;
            GameObject toSelect = system.currentSelectedGameObject;
            if (toSelect == null)
                toSelect = system.firstSelectedGameObject;
            system.SetSelectedGameObject(toSelect, GetBaseEventData());
        }
    }

    public abstract class PointerInputModule : BaseInputModule
    {
        protected void ClearSelection()
        {
            BaseEventData data = GetBaseEventData();
            eventSystem.SetSelectedGameObject(null, data);
        }
    }

    /// <summary>
    /// Keys: the arrows send move events to the selection, Return submits it and Escape cancels it.
    /// UI taps arrive through EngineHost.Tap, not through this module.
    /// </summary>
    public class StandaloneInputModule : PointerInputModule
    {
        public enum InputMode { Mouse, Buttons }

        InputMode mInputMode = InputMode.Mouse;

        /// <summary>Buttons once a navigation key was used, Mouse again after a touch or mouse press.</summary>
        public InputMode inputMode { get { return mInputMode; } }

        public override void ActivateModule()
        {
            base.ActivateModule();
            SelectCurrentOrFirst();
        }

        public override void Process()
        {
            if (Input.touchCount > 0 || Input.GetMouseButtonDown(0))
                mInputMode = InputMode.Mouse;

            GameObject selected = eventSystem.currentSelectedGameObject;
            if (selected == null)
                return;
            if (eventSystem.sendNavigationEvents)
            {
                Vector2 move = Vector2.zero;
                if (Input.GetKeyDown(KeyCode.LeftArrow)) move.x -= 1;
                if (Input.GetKeyDown(KeyCode.RightArrow)) move.x += 1;
                if (Input.GetKeyDown(KeyCode.UpArrow)) move.y += 1;
                if (Input.GetKeyDown(KeyCode.DownArrow)) move.y -= 1;
                if (move != Vector2.zero)
                {
                    mInputMode = InputMode.Buttons;
                    ExecuteEvents.Execute(selected, GetAxisEventData(move.x, move.y, 0.6f), ExecuteEvents.moveHandler);
                }
            }
            if (Input.GetKeyDown(KeyCode.Return))
            {
                mInputMode = InputMode.Buttons;
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetBaseEventData(), ExecuteEvents.submitHandler);
            }
            if (Input.GetKeyDown(KeyCode.Escape) && eventSystem.currentSelectedGameObject != null)
                ExecuteEvents.Execute(eventSystem.currentSelectedGameObject, GetBaseEventData(), ExecuteEvents.cancelHandler);
        }
    }

    /// <summary>A touch that begins on no UI (UI taps come through EngineHost.Tap) clears the selection.</summary>
    public class TouchInputModule : PointerInputModule
    {
        public override bool IsModuleSupported() { return Input.touchSupported; }

        public override void ActivateModule()
        {
            base.ActivateModule();
            SelectCurrentOrFirst();
        }

        public override void Process()
        {
            for (int i = 0; i < Input.touchCount; i++)
            {
                if (Input.GetTouch(i).phase == TouchPhase.Began)
                    ClearSelection();
            }
        }
    }
}
