// Stand-in for UnityEngine.UI's layout components src sets (LayoutElement, AspectRatioFitter): plain holders of their values.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public interface ILayoutElement { }

    public class LayoutElement : UIBehaviour, ILayoutElement
    {
        [SerializeField] float m_MinHeight = -1;

        public virtual float minHeight { get { return m_MinHeight; } set { m_MinHeight = value; } }
    }

    public class AspectRatioFitter : UIBehaviour
    {
        [SerializeField] float m_AspectRatio = 1;

        public float aspectRatio { get { return m_AspectRatio; } set { m_AspectRatio = value; } }
    }
}
