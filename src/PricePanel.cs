/*
 * Wraps a Text and a Button, exposing their text and interactable state and relaying the button's
 * clicks through its own onClick event.
 */
using UnityEngine;

using UnityEngine.UI;

public class PricePanel : MonoBehaviour
{
    [SerializeField]
    private Text m_Text;
    [SerializeField]
    private Button m_Button;
    [SerializeField]
    private Button.ButtonClickedEvent m_OnClick;

    public string text
    {
        get { return m_Text.text; }
        set { m_Text.text = value; }
    }

    public bool interactable
    {
        get { return m_Button.interactable; }
        set { m_Button.interactable = value; }
    }

    public Button.ButtonClickedEvent onClick
    {
        get { return m_OnClick; }
    }

    void Awake()
    {
        // A serialized event can be null, so one is created here so that ButtonPressed always has
        // something to invoke.
        if (m_OnClick == null)
        {
            m_OnClick = new Button.ButtonClickedEvent();
        }
        m_Button.onClick.AddListener(ButtonPressed);

    }

    private void ButtonPressed()
    {
        m_OnClick.Invoke();
    }
}
