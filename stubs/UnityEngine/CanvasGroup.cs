// Stand-in for UnityEngine's CanvasGroup: alpha, interactable and blocksRaycasts for a UI subtree.
namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        /// <summary>False when an enabled group on t or above it is not interactable.</summary>
        internal static bool AllowsInteraction(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.m_Interactable)
                        return false;
                }
            }
            return true;
        }

        /// <summary>False when an enabled group on t or above it has alpha 0.</summary>
        internal static bool Shows(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && group.m_Alpha <= 0f)
                        return false;
                }
            }
            return true;
        }

        /// <summary>False when an enabled group on t or above it lets pointers pass through.</summary>
        internal static bool AllowsPointer(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup group in t.GetComponents<CanvasGroup>())
                {
                    if (group.enabled && !group.m_BlocksRaycasts)
                        return false;
                }
            }
            return true;
        }
    }

    public class CanvasRenderer : Component
    {
    }
}
