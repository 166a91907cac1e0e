// Stand-in for UnityEngine.UI's Toggle: isOn, flipped by a click or submit, reported through onValueChanged.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable, IPointerClickHandler, ISubmitHandler
    {
        public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] bool m_IsOn;
        public ToggleEvent onValueChanged = new ToggleEvent();

        /// <summary>A real change invokes onValueChanged with the new value.</summary>
        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (value == m_IsOn)
                    return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public virtual void OnPointerClick(PointerEventData eventData) { Flip(); }
        public virtual void OnSubmit(BaseEventData eventData) { Flip(); }

        void Flip()
        {
            if (IsActive() && IsInteractable())
                isOn = !isOn;
        }
    }
}
