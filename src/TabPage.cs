/*
 * Ties a tab button to a TabController shared by its sibling tabs, through the controller's
 * activePage and interactable reactive properties. Clicking sets this tab as the active page, and
 * every tab then shows its highlight image and page object only if it is the active one. While the
 * controller is not interactable, no tab counts as active, and the icons turn grey.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Linq;
using System;
using UniRx;

public class TabPage : MonoBehaviour
{
    public TabController controller;
    public Image icon;
    public GameObject page;

    void Start()
    {
        Image image = GetComponent<Image>();

        Button button = GetComponent<Button>();
        button.onClick.AddListener(delegate { MakeActive(); } );

        // A null page stands for "none", so turning interactable off hides every tab's highlight
        // and page.
        controller.activePage.CombineLatest(controller.interactable, (page, interactable) => interactable ? page : null).Subscribe(activePage =>
        {
            bool isActive = (activePage == this);
            image.enabled = isActive;

            if (this.page != null)
                this.page.SetActive(isActive);
        }).AddTo(this);

        controller.interactable.Subscribe(interactable =>
        {
            // Grey is half brightness at full opacity.
            icon.color = (interactable) ? Color.white : new Color(0.5f, 0.5f, 0.5f, 1);
        }).AddTo(this);
    }

    public void MakeActive()
    {
        if (controller.interactable.Value)
        {
            // This is read before the assignment, so the select sound plays only when the active
            // tab changes.
            bool alreadyActive = (controller.activePage.Value == this);

            controller.activePage.Value = this;

            if (!alreadyActive && !string.IsNullOrEmpty(controller.selectPageAudioId))
                AudioController.Play(controller.selectPageAudioId);
        }
    }

    public IObservable<bool> IsActive
    {
        get
        {
            // DistinctUntilChanged drops repeats, so clicking the tab that is already active emits
            // nothing new.
            return controller.activePage.Select(activePage =>
            {
                return (activePage == this);
            }).DistinctUntilChanged();
        }
    }

    public IObservable<bool> WasActive
    {
        get
        {
            // Leading false values are skipped until the tab first becomes active, then every
            // change passes: false, true, false gives true, false.
            return IsActive.SkipWhile(val => !val);
        }
    }
}
