// Stand-in for UnityEngine.UI's Selectable, Navigation and ColorBlock: interactable state and explicit move navigation.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct ColorBlock
    {
        public Color normalColor { get; set; }
    }

    public struct Navigation
    {
        public Selectable selectOnUp { get; set; }
        public Selectable selectOnDown { get; set; }
        public Selectable selectOnLeft { get; set; }
        public Selectable selectOnRight { get; set; }
    }

    public class Selectable : UIBehaviour, IPointerDownHandler, IMoveHandler
    {
        [SerializeField] bool m_Interactable = true;
        [SerializeField] Navigation m_Navigation;
        [SerializeField] ColorBlock m_Colors = new ColorBlock { normalColor = Color.white };
        [SerializeField] Graphic m_TargetGraphic;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public Navigation navigation { get { return m_Navigation; } set { m_Navigation = value; } }
        public ColorBlock colors { get { return m_Colors; } set { m_Colors = value; } }

        /// <summary>The target graphic as an Image; unset, the Image on the same object (as the editor assigns it).</summary>
        public Image image
        {
            get { return m_TargetGraphic != null ? m_TargetGraphic as Image : GetComponent<Image>(); }
            set { m_TargetGraphic = value; }
        }

        /// <summary>Interactable itself and not blocked by a CanvasGroup above it.</summary>
        public virtual bool IsInteractable()
        {
            return m_Interactable && CanvasGroup.AllowsInteraction(transform);
        }

        /// <summary>A press selects it, when it can be interacted with.</summary>
        public virtual void OnPointerDown(PointerEventData eventData)
        {
            if (IsInteractable())
                eventData.selectedObject = gameObject;
        }

        /// <summary>Moves the selection to the explicit neighbour in the event's direction, when it can be selected.</summary>
        public virtual void OnMove(AxisEventData eventData)
        {
            Selectable next = null;
            switch (eventData.moveDir)
            {
                case MoveDirection.Left: next = m_Navigation.selectOnLeft; break;
                case MoveDirection.Right: next = m_Navigation.selectOnRight; break;
                case MoveDirection.Up: next = m_Navigation.selectOnUp; break;
                case MoveDirection.Down: next = m_Navigation.selectOnDown; break;
            }
            if (next != null && next.IsActive() && next.IsInteractable())
                eventData.selectedObject = next.gameObject;
        }
    }
}
