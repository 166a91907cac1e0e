/*
 * Starts with activePage set to defaultPage. When none is assigned, it falls back to the first
 * TabPage found on this object or its children.
 */
using UnityEngine;
using UniRx;
using UnityEngine.UI;

public class TabController : MonoBehaviour
{
    public ReactiveProperty<TabPage> activePage;
    public TabPage defaultPage;

    public string selectPageAudioId;

    public BoolReactiveProperty interactable = new BoolReactiveProperty(true);

    void Awake()
    {
        if(defaultPage == null)
        {
            defaultPage = GetComponentInChildren<TabPage>();
        }

        activePage = new ReactiveProperty<TabPage>(defaultPage);
    }
}
