// Stand-in for UnityEngine.UI's Image and RawImage: the sprite shown and how much of it is filled.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        /// <summary>Kept within 0..1.</summary>
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class RawImage : MaskableGraphic
    {
    }
}
