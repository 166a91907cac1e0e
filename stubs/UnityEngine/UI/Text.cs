// Stand-in for UnityEngine.UI's Text: a screen label that prints each change of its text.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic, IScreenLabel
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;

        public virtual string text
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

        public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }

        public string ScreenText { get { return m_Text; } }
    }
}
