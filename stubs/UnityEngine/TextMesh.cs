// Stand-in for UnityEngine's TextMesh: a 3D text label that prints each change of its text.
namespace UnityEngine
{
    public sealed class TextMesh : Component, IScreenLabel
    {
        [SerializeField] string m_Text = "";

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

        public string ScreenText { get { return m_Text; } }
    }
}
