// Stand-in for UnityEngine's GUIElement and GUIText: a legacy screen label that prints each change of its text.
namespace UnityEngine
{
    public class GUIElement : Behaviour
    {
    }

    public sealed class GUIText : GUIElement, IScreenLabel
    {
        [SerializeField] string m_Text = "";
        Material mMaterial;

        public string text
        {
            get { return m_Text; }
            set
            {
                string text = value ?? "";
                if (text == m_Text)
                    return;
                m_Text = text;
                EngineHost.ShowLabel(this, text);
            }
        }

        /// <summary>The text's own material, made on first use.</summary>
        public Material material
        {
            get
            {
                if (mMaterial == null)
                    mMaterial = new Material(Shader.Find("GUI/Text Shader"));
                return mMaterial;
            }
        }

        public string ScreenText { get { return m_Text; } }
    }
}
