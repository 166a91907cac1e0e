// Stand-in for TextMesh Pro's TextMeshProUGUI: a UI label whose text changes print through EngineHost.ShowLabel.
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    public class TextMeshProUGUI : MaskableGraphic, IScreenLabel
    {
        [SerializeField] string m_text = "";

        public float fontSize = 36f;

        public string text
        {
            get { return m_text; }
            set
            {
                if (value == null) value = "";
                if (value == m_text) return;
                m_text = value;
                EngineHost.ShowLabel(this, m_text);
            }
        }

        public void SetText(string newText) { text = newText; }

        public string ScreenText { get { return m_text; } }
    }
}
