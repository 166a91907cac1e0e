/*
 * Singleton offer panel for a car offer, with no reward display and one localized promo message.
 * Show stores the play and cancel callbacks, reveals the cached CanvasGroup and fills the texts.
 * TVPressed shows the blackout panel, hides the panel and calls play, while BackPressed hides it
 * and calls cancel. Showing reports whether an instance exists and is interactable. Disabling the
 * object turns the blackout panel off.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using TMPro;

public class TVPanelDriveCar : MonoBehaviour {

	public GameObject blackOutPanel;
    public TextMeshProUGUI PromoText1;
    public TextMeshProUGUI PromoText2;
    public Text BackButtonText;
    public Text PromoText;
    public RectTransform TV;
    public RectTransform PromoTextPanel;

	public static bool Showing {
		// Returns false when there is no instance, so callers can query it without their own null
		// check.
		get { return Instance != null && Instance.mCanvasGroup.interactable; }
	}

    private OnPlayPress Play;
    private OnCancelled Cancel;
    private static TVPanelDriveCar msInstance;

    public static bool shownFromGameOverScreen;

    public static TVPanelDriveCar Instance
    {
        get
        {
            return msInstance;
        }
    }

    CanvasGroup mCanvasGroup;

    public void Awake() {
        if(msInstance != null) {
            Debug.LogError("WARNING: Two TVPanelDriveCars found");
            GameObject.Destroy(this.gameObject);
            return;
        }

        msInstance = this;

        // Cached here for Hide, Show and Showing; Update still fetches the CanvasGroup again every
        // frame.
        mCanvasGroup = GetComponent<CanvasGroup>();
    }

    void Activate()
    {
        if(!RewardConstants.tvFirst) {
            PromoTextPanel.SetAsFirstSibling();
        } else if(TV != null) {
            TV.SetAsFirstSibling();
        }

        if (Application.systemLanguage.isCriticalLanguage()) {
            PromoText1.enabled = false;
            PromoText2.enabled = false;
            // Without a PromoText, critical languages show no promo message, because both
            // TextMeshPro fields are disabled above.
            if(PromoText != null) {
                PromoText.enabled = true;
                PromoText.text = LocalizationExtension.l("TVOffersCarText", "Offers");
            }
        } else {
            PromoText1.text = LocalizationExtension.l("TVOffersCarText", "Offers");
            PromoText2.text = LocalizationExtension.l("TVOffersCarText", "Offers");
        }
        BackButtonText.text = LocalizationExtension.l("BackButton", "Offers");
    }

    public void TVPressed()
    {

        if(blackOutPanel != null) {
            blackOutPanel.SetActive(true);
        }

        Hide();
        Play();
    }

    public void BackPressed()
    {
        Hide();
        Cancel();
    }


    void Update()
    {

        if(!GetComponent<CanvasGroup>().interactable) return;

        // Same back mapping as TVPanel; a press is ignored if back was already handled this frame.
        if((Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveControllerDevice.Action2.WasReleased || InputManager.ActiveDevice.GetControl(InputControlType.TouchPadButton).WasReleased) && !GameScene.BackKeyHandled)
        {
            GameScene.BackKeyHandled = true;
            BackPressed();
        }
    }

    void OnDisable() {
        // Clears the blackout that TVPressed turned on whenever this object is disabled.
        if(blackOutPanel != null) {
            blackOutPanel.SetActive(false);
        }
    }

    void OnDestroy() {
        if(msInstance == this)
            msInstance = null;
    }

    void Hide() {
        mCanvasGroup.alpha = 0;
        mCanvasGroup.interactable = false;
        mCanvasGroup.blocksRaycasts = false;
    }

    public void Show(OnPlayPress playPressed, OnCancelled resumeRegularExecution)
    {
        Play = playPressed;
        Cancel = resumeRegularExecution;

        mCanvasGroup.alpha = 1;
        mCanvasGroup.interactable = true;
        mCanvasGroup.blocksRaycasts = true;
        Activate();
    }
}
