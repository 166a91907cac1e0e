// Stand-in for what Unity draws on screen: every label type (UI.Text, TextMesh, TMPro, EasyFont, GUIText) shows its text through this.
namespace UnityEngine
{
    public interface IScreenLabel
    {
        string ScreenText { get; }
    }
}
