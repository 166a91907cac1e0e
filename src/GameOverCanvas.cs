/*
 * Drives the game-over screen: achievement names queued by the game scene are shown one at a time
 * in achievementPanel, and after them the content and bottom panels appear. OnEnable copies the
 * queue and shows the first entry. Tap speeds up or hides the current entry, and the hide handler
 * waits a frame before MoveNextInQueue shows the next entry or, once the queue is done, the
 * content. The private shown, hidden, stamp and coin handlers are not called inside the class.
 * Button presses and back input go out through events, and the coin label is refreshed every frame
 * from a running total.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;


public class GameOverCanvas : MonoBehaviour
{
	/// <summary>
	/// Index of the next queue entry to show; the entry on screen is mNextAchievement - 1.
	/// </summary>
	private int mNextAchievement;
	private List<string> mQueuedAchievements = new List<string>();
	/// <summary>
	/// True while the achievement panel's show or hide animation plays; a tap during it speeds the
	/// animator up instead of hiding.
	/// </summary>
	private bool mAchievementAnimationInProgress;
	/// <summary>
	/// True from showing an entry until its hide handler runs; back and TV input then act as a tap.
	/// </summary>
	private bool mAchievementShowing;

    public delegate void AnimationEventBool(bool hasElementsInQueue);
    public event AnimationEventBool OnShown;

    public event AnimationEvent     OnHidden;

    public event AnimationEvent     OnBackBtnClick;
    public event AnimationEvent     OnPlayBtnClick;

    public event AnimationEvent     OnMeBtnClick;

    public event AnimationEvent     OnKamcordPlayBtnClick;

    public delegate void AnimationEvent();

    public GameObject blackOutFinal;
    public GameObject panelBottom;
	public GameObject tapToContinue;
	public AchievementPanel achievementPanel;
	public CanvasGroup contentPanel;
    public GameInfoPanel gameInfoPanel;

    public RectTransform kamcordPanel;
    public RectTransform rewardPanel;
    public Image kamcordImage;

    public RectTransform spacingPanel;

    public AudioSource stampSound;
    public AudioSource coinSound;

    public Image meButton;
    public Sprite meDefaultSprite;
    public Sprite meKamcordSprite;

    public Text CoinsEarned;
    /// <summary>
    /// Running coin total shown in CoinsEarned; it starts from the car's collected and earned coins
    /// and grows as each entry's coins are counted.
    /// </summary>
    private long coins;

    private Texture2D mKamcordTexture;

    private void Awake()
	{
        tapToContinue.GetComponent<LocalizedText>().addTVSuffix = true;

		achievementPanel.gameObject.SetActive(false);
		tapToContinue.SetActive(false);
        contentPanel.gameObject.SetActive(false);


		// visible stays false, so kamcordPanel starts hidden, spacingPanel is shown and meButton
		// keeps its default sprite.
		bool visible = false;

        meButton.sprite = meDefaultSprite;


        visible = false;
        kamcordPanel.gameObject.SetActive(false);
        spacingPanel.gameObject.SetActive(!visible);

        if (visible)
            meButton.sprite = meKamcordSprite;



        AudioSource[] sources = GetComponentsInChildren<AudioSource>();
        foreach (AudioSource source in sources)
        {
            // Unless muted, the canvas's own sounds ignore listener volume and pause, so they
            // still play while the AudioListener is paused; clearing playOnAwake makes them sound
            // only when Play is called.
            if (GameSettings.Muted == false)
            {
                source.ignoreListenerVolume = true;
                source.ignoreListenerPause = true;
            }

            source.playOnAwake = false;
        }
	}

	private void MoveNextInQueue()
	{
		if (mNextAchievement < mQueuedAchievements.Count)
		{
			achievementPanel.SetAchievement(mQueuedAchievements[mNextAchievement]);
			achievementPanel.gameObject.SetActive(true);

			mAchievementAnimationInProgress = true;
            mAchievementShowing = true;
			++mNextAchievement;
		}
		else
			if (!contentPanel.gameObject.activeSelf)
			{
                // With the queue exhausted, the content is revealed once, guarded by its active
                // state.
                panelBottom.GetComponent<Animator>().enabled = true;
                // Toggling panelBottom off and on restarts its Animator from the beginning.
                panelBottom.SetActive(false);
                panelBottom.SetActive(true);
				contentPanel.gameObject.SetActive(true);
                if( kamcordPanel.gameObject.activeSelf )
                    this.GetComponent<Animator>().Play("PanelReduce");

                // Gives controller and TV navigation a starting selection on GameOverMenu's first
                // button.
                UnityEngine.EventSystems.EventSystem.current.SetSelectedGameObject( GameOverMenu.Active.firstSelectedButton );
			}
	}

	private void OnEnable()
	{
		mQueuedAchievements.Clear();
		// Copies the scene's entries into this list, so later changes to the scene's queue do not
		// affect this screen.
		mQueuedAchievements.AddRange(GameSceneManager.Active.QueuedAchievements);

		MoveNextInQueue();

        // PlayerCar.active must be set when the canvas is enabled.
        coins = PlayerCar.active.coinsCollected + PlayerCar.active.coinsEarnedInGame;

        // Applies a texture that was set while the canvas was inactive.
        UpdateKamcordTexture();
	}

    void OnShownAnimationCompleted()
    {
        // Passes whether any achievements were queued at all, not how many remain.
        if (OnShown != null)
            OnShown(mQueuedAchievements.Count != 0);
    }

	private void Disable()
	{
        // A subscriber to OnHidden takes over hiding; with none, the canvas deactivates itself.
        if (OnHidden != null)
            OnHidden();
        else
		    gameObject.SetActive(false);
	}

    private void PlayStampSound()
    {
        stampSound.Play();
    }
    
    private void PlayCoinSound()
    {
        // Checks the entry on screen: normal entries add the number parsed from the panel's coin
        // label (int.Parse needs plain integer text), while "_Reward" adds the TV reward times
        // CoinsFact, and only for coin rewards.
        if( mQueuedAchievements[mNextAchievement-1] != "_Reward" )
        {
            coinSound.Play();
            coins += int.Parse(achievementPanel.coinsLabel.text);
        }
        else if(TVPanel.type == RewardConstants.RewardType.Coins)
        {
            coinSound.Play();
            coins += (int)TVPanel.reward * PlayerCar.active.CoinsFact;
        }
    }

	private void OnAchievementPanelShown()
	{
		mAchievementAnimationInProgress = false;
		tapToContinue.SetActive(true);
        // Restores the speed that a hurried show may have set to 100.
        achievementPanel.GetComponent<Animator>().speed = 1.0f;
    }

    private IEnumerator OnAchievementPanelHidden()
    {
        mAchievementAnimationInProgress = false;
        mAchievementShowing = false;

        achievementPanel.GetComponent<Animator>().speed = 1.0f;
        achievementPanel.gameObject.SetActive(false);

        // WAIT A FRAME!!!!
        yield return null;
		// The panel has now been off for a frame before MoveNextInQueue may enable it again for
		// the next entry.
		MoveNextInQueue();
	}

	public bool AchievementsQueued { get { return mQueuedAchievements.Count > 0; } }

	private void Update()
	{
        // Setting GameScene.BackKeyHandled marks the press as consumed, so this block handles a
        // press only if no other handler has already claimed it.
        if ((Input.GetKeyUp(KeyCode.Escape) || InControl.InputManager.ActiveControllerDevice.Action2.WasReleased ||
            InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Pause).WasPressed) && !GameScene.BackKeyHandled )
        {
            // We still have achievements to pop before we process back.
            GameScene.BackKeyHandled = true;
            // With an entry on screen, back dismisses it like a tap instead of leaving.
            if (mAchievementShowing)
                Tap();
            else if (OnBackBtnClick != null)
                OnBackBtnClick();
        }

        CoinsEarned.text = coins.ToString();

        if (InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasReleased ||
            InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action3).WasReleased ||
            Input.GetKeyDown(KeyCode.UpArrow) || Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.LeftArrow) || Input.GetKeyDown(KeyCode.RightArrow))
        {
            // On TV, the confirm buttons or arrow keys dismiss the entry one frame later via
            // WaitAndTap.
            if (GamePlatform.IsTV && mAchievementShowing)
            {
                StartCoroutine(WaitAndTap());
            }
        }
    }

    IEnumerator WaitAndTap()
    {
        yield return null;
        Tap();
    }

    public void Close()
    {
        Animator anim = gameObject.GetComponent<Animator>();
        anim.Play("PanelHide");
    }

    public void Tap()
	{
		tapToContinue.SetActive(false);

		if (mAchievementShowing)
		{
			// Mid-animation, speed 100 finishes the animation almost at once;
			// OnAchievementPanelShown then restores speed 1.
			if (mAchievementAnimationInProgress)
				achievementPanel.GetComponent<Animator>().speed = 100;
			else
			{
				achievementPanel.GetComponent<Animator>().speed = 1.0f;
				achievementPanel.GetComponent<Animator>().Play("AchievementHide");
				mAchievementAnimationInProgress = true;

                // On the last entry the content is revealed while the hide animation still plays;
                // the later MoveNextInQueue call then finds it active and does nothing.
                if (mNextAchievement == mQueuedAchievements.Count)
                    MoveNextInQueue();
			}
		}
    }




    public void BackBtnClick()
    {
        if (OnBackBtnClick != null)
            OnBackBtnClick();
    }


    public void MeBtnClick()
    {
        if (OnMeBtnClick != null)
            OnMeBtnClick();
    }

    public void PlayBtnClick()
    {
        if (OnPlayBtnClick != null)
            OnPlayBtnClick();

    }

    public void KamcordPlayBtnBlick()
    {
        if (OnKamcordPlayBtnClick != null)
            OnKamcordPlayBtnClick();
    }

    public void SetKamcordTexture( Texture2D texture )
    {
        // Null is ignored, so any earlier texture stays.
        if (texture == null)
            return;
        
        mKamcordTexture = texture;

        // If the canvas is inactive, OnEnable applies the texture later.
        if (gameObject.activeInHierarchy)
            UpdateKamcordTexture();
    }

    private void UpdateKamcordTexture()
    {
         Texture2D texture = mKamcordTexture;
        if (texture == null)
            return;

        // check if current sprite is already the same texture
        if (kamcordImage.sprite != null && kamcordImage.sprite.texture == texture)
            return;

        int maxHeight = texture.height;

        // Crops to a centred 16:9 strip: a 1280x960 texture gives height 720 starting at y = 120,
        // while for 1280x600 the 720 is capped to the full height 600 at y = 0.
        int newHeight = Mathf.RoundToInt(texture.width / 16.0f * 9.0f);
        // A zero height, as from a zero-width texture, returns before the panel is shown or the
        // sprite changed.
        if (newHeight == 0)
            return;

        if (newHeight > maxHeight)
            newHeight = maxHeight;

        kamcordPanel.gameObject.SetActive(true);

        Sprite kamcordSprite = Sprite.Create(texture, new Rect(0, (maxHeight - newHeight) / 2, texture.width, newHeight), new Vector2(0.5f, 0.5f));
        kamcordImage.sprite = kamcordSprite;
        kamcordImage.color = Color.white;
        // A negative Y scale flips the image vertically.
        kamcordImage.rectTransform.localScale = new Vector3(1.0f, -1.0f, 1.0f);
    }

}
