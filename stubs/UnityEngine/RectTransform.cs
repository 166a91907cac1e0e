// Stand-in for UnityEngine's RectTransform: a Transform with a rectangle placed by anchors, pivot and size in its parent's rectangle.
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        Vector2 m_SizeDelta = new Vector2(100f, 100f);
        Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        RectTransform() { }

        /// <summary>The parent's rectangle; a top object (a canvas) has none and is sized by its sizeDelta alone.</summary>
        Rect ParentRect()
        {
            RectTransform p = m_Parent as RectTransform;
            return (object)p == null ? new Rect(0f, 0f, 0f, 0f) : p.rect;
        }

        public Rect rect
        {
            get
            {
                Rect pr = ParentRect();
                float w = m_SizeDelta.x + (m_AnchorMax.x - m_AnchorMin.x) * pr.width;
                float h = m_SizeDelta.y + (m_AnchorMax.y - m_AnchorMin.y) * pr.height;
                return new Rect(-m_Pivot.x * w, -m_Pivot.y * h, w, h);
            }
        }

        /// <summary>Where the pivot sits when anchoredPosition is zero, in the parent's local space.</summary>
        Vector2 AnchorReference()
        {
            Rect pr = ParentRect();
            return new Vector2(
                pr.x + pr.width * (m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x),
                pr.y + pr.height * (m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y));
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector2 r = AnchorReference();
                return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y);
            }
            set
            {
                Vector2 r = AnchorReference();
                m_LocalPosition = new Vector3(r.x + value.x, r.y + value.y, m_LocalPosition.z);
            }
        }

        public Vector3 anchoredPosition3D
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector3(a.x, a.y, m_LocalPosition.z);
            }
            set
            {
                anchoredPosition = new Vector2(value.x, value.y);
                m_LocalPosition.z = value.z;
            }
        }

        /// <summary>Changing the anchors keeps anchoredPosition, as Unity does.</summary>
        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 a = anchoredPosition; m_AnchorMin = value; anchoredPosition = a; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 a = anchoredPosition; m_AnchorMax = value; anchoredPosition = a; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        /// <summary>The rectangle's corners in world space: bottom-left, top-left, top-right, bottom-right.</summary>
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            Rect r = rect;
            fourCornersArray[0] = TransformPoint(new Vector3(r.xMin, r.yMin, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(r.xMin, r.yMax, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(r.xMax, r.yMax, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(r.xMax, r.yMin, 0f));
        }
    }
}
