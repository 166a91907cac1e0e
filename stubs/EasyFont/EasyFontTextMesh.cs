// Stand-in for EasyFont's EasyFontTextMesh: a world-space text label whose text changes print through EngineHost.ShowLabel.
using UnityEngine;

public class EasyFontTextMesh : MonoBehaviour, IScreenLabel
{
    public enum TEXT_ANCHOR { UpperLeft = 0, LowerCenter = 8 }

    public enum TEXT_ALIGNMENT { left = 0, center = 2 }

    [SerializeField] string m_Text = "";

    public Font FontType { get; set; }
    public int FontSize { get; set; } = 16;
    /// <summary>Height of a line in world units.</summary>
    public float Size { get; set; } = 1f;
    public TEXT_ANCHOR Textanchor { get; set; } = TEXT_ANCHOR.UpperLeft;
    public TEXT_ALIGNMENT Textalignment { get; set; } = TEXT_ALIGNMENT.left;
    public bool EnableShadow { get; set; }
    public Color ShadowColor { get; set; }
    public Vector3 ShadowDistance { get; set; }

    public string Text
    {
        get { return m_Text; }
        set
        {
            if (value == null) value = "";
            if (value == m_Text) return;
            m_Text = value;
            EngineHost.ShowLabel(this, m_Text);
        }
    }

    public string ScreenText { get { return m_Text; } }

    /// <summary>Width of the longest line in world units, each character taken as half the Size wide.</summary>
    public float GetMaxLineWidth()
    {
        int longest = 0;
        foreach (string line in m_Text.Split('\n'))
            if (line.Length > longest) longest = line.Length;
        return longest * Size * 0.5f;
    }
}
