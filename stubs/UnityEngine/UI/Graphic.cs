// Stand-in for UnityEngine.UI's Graphic and MaskableGraphic: a UI element's color and rect.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ICanvasElement { }

    public abstract class Graphic : UIBehaviour, ICanvasElement
    {
        [SerializeField] Color m_Color = Color.white;

        public virtual Color color { get { return m_Color; } set { m_Color = value; } }

        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
