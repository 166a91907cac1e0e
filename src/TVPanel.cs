/*
 * Singleton offer panel that shows a coin or dynamite reward with localized promo text and passes
 * the player's choice to callbacks. SetRewards stores the type and amount in static fields. Show
 * stores the two callbacks, makes the CanvasGroup visible and interactive, then fills the texts
 * through Activate. TVPressed turns the blackout panel on and calls the play callback, BackPressed
 * calls the cancel callback, and OnSuccess turns the blackout off; each of them hides the panel
 * first. Update reacts to back input only while the panel is interactable.
 */
using UnityEngine;
using UnityEngine.UI;
using InControl;
using TMPro;

public class TVPanel : MonoBehaviour {

    public Image Reward;
    public Sprite Coin;
    public Sprite Dynamite;

    public GameObject blackOutPanel;

    /// <summary>
    /// Show must run before TVPressed or BackPressed, which invoke these delegates without a null
    /// check.
    /// </summary>
    private OnPlayPress PlayPressed;
    private OnCancelled ResumeRegularExecution;
    private static TVPanel msInstance;
    /// <summary>
    /// Static, so values set by SetRewards are shared by all instances and kept after this panel is
    /// destroyed.
    /// </summary>
    public static ELong reward;
    public static RewardConstants.RewardType type;

    public TextMeshProUGUI PromoText1;
    public TextMeshProUGUI PromoText2;
    public Text RewardText;
    public Text BackButtonText;
    public Text PromoText;

    public RectTransform TV;
    public RectTransform PromoTextPanel;

    public static TVPanel Instance
    {
        get
        {
            return msInstance;
        }
    }

    /// <summary>
    /// A second panel destroys itself, so Instance keeps the first one; OnDestroy clears Instance
    /// only for the registered panel.
    /// </summary>
    void Awake() {
        if(msInstance != null) {
            Debug.LogError("WARNING: Two TVPanels found");
            GameObject.Destroy(this.gameObject);
            return;
        }

        msInstance = this;

    }

    public void SetRewards(RewardConstants.RewardType type, ELong amount) {
        TVPanel.type = type;
        reward = amount;
    }

    void OnDestroy() {
        if(msInstance == this)
            msInstance = null;
    }

    void Activate()
    {
        // Sibling order sets draw order, so the element moved to first child is drawn behind the
        // other.
        if (!RewardConstants.tvFirst)
        {
            PromoTextPanel.SetAsFirstSibling();
        }
        else
        {
            TV.SetAsFirstSibling();
        }
        if (type == RewardConstants.RewardType.Dynamite)
        {
            Reward.sprite = Dynamite;
            RewardText.text = "" + reward;
            // Critical languages use the plain Text PromoText and disable both TextMeshPro fields.
            if (Application.systemLanguage.isCriticalLanguage()) {
                PromoText1.enabled = false;
                PromoText2.enabled = false;
                PromoText.enabled = true;
                PromoText.text = LocalizationExtension.l("TVOffersText_TNT", "Offers");
            } else {
                PromoText1.text = LocalizationExtension.l("TVOffersText_TNT", "Offers");
                PromoText2.text = LocalizationExtension.l("TVOffersText_TNT", "Offers");
            }
        }
        else
        {
            Reward.sprite = Coin;
            RewardText.text = "" + reward;
            if (Application.systemLanguage.isCriticalLanguage()) {
                PromoText1.enabled = false;
                PromoText2.enabled = false;
                PromoText.enabled = true;
                PromoText.text = LocalizationExtension.l("TVOffersText_Coins", "Offers");
            } else {
                PromoText1.text = LocalizationExtension.l("TVOffersText_Coins", "Offers");
                PromoText2.text = LocalizationExtension.l("TVOffersText_Coins", "Offers");
            }
        }
        BackButtonText.text = LocalizationExtension.l("BackButton", "Offers");
    }

    public void TVPressed() {
        if(blackOutPanel != null) {
            blackOutPanel.SetActive(true);
        }
        Hide();
        PlayPressed();
    }

    public void BackPressed() {
        Hide();
        ResumeRegularExecution();
    }

    public void OnSuccess() {
        if(blackOutPanel != null) {
            blackOutPanel.SetActive(false);
        }
        Hide();
    }

    void Hide() {
        CanvasGroup cg = GetComponent<CanvasGroup>();

        cg.alpha = 0;
     cg.interactable = false;
     cg.blocksRaycasts = false;
    }

    void Update()
    {

        // Hide clears interactable, so back input is ignored while the panel is hidden.
        if(!GetComponent<CanvasGroup>().interactable) return;

        // Escape, controller Action2 or TV touchpad release counts as back, unless something else
        // handled back this frame.
        if((Input.GetKeyUp(KeyCode.Escape) || InputManager.ActiveControllerDevice.Action2.WasReleased || InputManager.ActiveDevice.GetControl(InputControlType.TouchPadButton).WasReleased) && !GameScene.BackKeyHandled)
        {
            // Marking back as handled keeps other listeners from acting on the same release.
            GameScene.BackKeyHandled = true;
            BackPressed();
        }
    }

    public void Show(OnPlayPress playPressed, OnCancelled resumeRegularExecution) {
        ResumeRegularExecution = resumeRegularExecution;
        PlayPressed = playPressed;
        CanvasGroup cg = GetComponent<CanvasGroup>();

        cg.alpha = 1;
     cg.interactable = true;
     cg.blocksRaycasts = true;
        Activate();
    }
}
