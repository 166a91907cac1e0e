/*
 * Runs the game-over screen and sends the player either back to the menu or into a new game. Start
 * subscribes to the scene manager's game-over event, then shows the canvas (or a named panel if
 * there is no canvas), plays audio and can fade in a camera blur. Awake wires the canvas buttons:
 * play may detour through a pre-game rewarded-video offer before launching, and back calls Hide.
 * Hide asks the canvas to close, and its OnHidden event reaches HideComplete, which blanks the
 * camera and loads the menu or the game depending on mStartGame. mVisible and mHiding stop the
 * screen from being shown or hidden twice.
 */
using System;
using System.Collections;
using System.IO;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using UnityStandardAssets.ImageEffects;

public class GameOverMenu : MonoBehaviour
{
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this instance, so
	/// destroying an older menu never clears a newer one.
	/// </summary>
	public static GameOverMenu Active { get; private set; }
	
	public GameOverCanvas canvas;
	public string audioId;
    public string screenName = "GameOver";
	public Texture2D kamcordPlayButtonTexture;
	public GameObject firstSelectedButton;
	public bool dontAskForReview;
    public bool enableBlur;
    public float blurFadeDuration = 0.5f;
	
	bool mVisible;
	bool mHiding;
	bool mStartGame;
	float status;
	float lastTime;
	bool fadingOut;
	bool handledFadeIn;
	float visibleFor;
	bool hasAllowedSleep;
	public static readonly float kMinTimeBeforeAllowingSleep = 10f;
	private float fadeInTime = 0.5f;
	
	public bool visible 
    { 
        get { return mVisible; } 
    }
	
	void Awake()
	{
		Active = this;
        // Reset on every Awake whatever the inspector says, so the prompt in FadeInComplete stays
        // eligible unless code sets this later.
        dontAskForReview = false;
        
        if (canvas != null)
        {
            // Starts inactive; ShowCanvas turns it on one frame after game over.
            canvas.gameObject.SetActive(false);
            canvas.OnShown += FadeInComplete;
            canvas.OnHidden += HideComplete;
            // Leaves mStartGame unchanged, so closing this way loads the menu unless
            // StartNewGame(true) ran earlier.
            canvas.OnBackBtnClick += () => { Hide(); };
            canvas.OnPlayBtnClick += () =>
            {
                var shouldIntercept = false;
                if(RewardedVideoController.Instance != null)
                {
                    shouldIntercept = RewardedVideoController.Instance.CheckPreGameRewardedVideoAvailability();
                }

                // The offer appears only when the controller reports one is available and the TV
                // panel exists; otherwise play launches the game at once.
                if (shouldIntercept && TVPanelDriveCar.Instance != null)
                {
                    RewardedVideoController.Instance.PreGameOfferShown();
                    TVPanelDriveCar display = TVPanelDriveCar.Instance;
                    display.Show(() =>
                    {
                        GameScene.TVBeforeStart = true;

                        // A zero culling mask with a solid black clear makes every camera draw
                        // plain black while the video plays.
                        foreach(Camera camera in Camera.allCameras)
                        {
                            camera.backgroundColor = Color.black;
                            camera.clearFlags = CameraClearFlags.SolidColor;
                            camera.cullingMask = 0;
                        }
                        
                        RewardedVideoController.Instance.StartPlaying("pregame");
                        GameScene.ShowRewardedVideo((success) =>
                        {
                            // On failure the game starts without a test car, as when declined.
                            if (success)
                            {
                                PlayerData.Instance.TestDrive.Value = RewardedVideoController.Instance.TestCar;
                                PlayerData.Instance.TestDriveAlert.Value = true;
                                PlayerVault.Save(false);

                                SingletonDataObject<GameDataManager>.Active.LaunchGame();
                                RewardedVideoController.Instance.RewardAccepted("pregame");
                            }
                            else
                            {
                                SingletonDataObject<GameDataManager>.Active.LaunchGame();
                            }
                        });
                    },
                    () =>
                    {
                        // Declining the offer still launches the game, just without a test car.
                        RewardConstants.RewardVideoDenied();
                        SingletonDataObject<GameDataManager>.Active.LaunchGame();
                    });
                }
                else
                {
                    SingletonDataObject<GameDataManager>.Active.LaunchGame();
                }
            };
            bool isKamcordEnabled = false;
            canvas.OnMeBtnClick += () =>
            {
                if (isKamcordEnabled)
                {

                }
                else
                {
                    MainMenu.Instance.OnAchievementPressed();
                }
            };
        }
	}
	
	public void StartNewGame(bool start = true)
	{
		// DoClose reads this only after the canvas has finished hiding: true launches the game,
		// false the menu.
		mStartGame = start;
		Hide();
	}
	
	void OnDestroy()
	{
		if (GameOverMenu.Active == this)
		{
			GameOverMenu.Active = null;
		}
	}
	
	public void VideoThumbnailReadyAtFilePath(string filepath)
	{
		if (System.IO.File.Exists(filepath))
		{
			SetThumbnailTextureToFilepath(filepath);
		}
	}
	
	IEnumerator WaitForLoadToFinishAndThenSetThumbnail(WWW loader)
	{
		// Yielding the loader waits until the load ends; the texture is used only when there is no
		// error.
		yield return loader;
		if (loader.error == null)
		{
            canvas.SetKamcordTexture(loader.texture);
		}
	}
	
	void SetThumbnailTextureToFilepath(string filepath)
	{
		// Loads the local file through a file URL, and the coroutine applies it once loading is
		// done.
		WWW loader = new WWW("file://" + filepath);
		StartCoroutine(WaitForLoadToFinishAndThenSetThumbnail(loader));
	}
	
	void Start()
	{
		lastTime = Time.realtimeSinceStartup;
		GameSceneManager.Active.OnGameOverProcessed.Subscribe(_ =>
		{
            if (canvas != null)
            {
                ShowCanvas();
            }
            else
            {
                ScreenManager.Active.OpenPanel(screenName);
            }

            AudioExtensions.PlayAudio(audioId);

            if (enableBlur)
            {
                BlurOptimized blur = GameCamera.mainCamera.GetComponent<BlurOptimized>();
                if (blur != null)
                {
                    // Saves the configured size and tweens from 0 up to it; with size 3 and
                    // duration 0.5, at 0.25s alpha is 0.5 and size 1.5. It ignores time scale, so
                    // it still runs if the game is paused.
                    float targetSize = blur.blurSize;
                    blur.blurSize = 0;
                    blur.enabled = true;
                    
                    LeanTween.value(blur.gameObject, 0f, 1f, blurFadeDuration)
                        .setOnUpdate((float alpha) =>
                    {
                        blur.blurSize = targetSize * alpha;                        
                    }).setIgnoreTimeScale(true);
                }
            }

			SingletonObject<AchievementManager>.Instance.EmptyAchList();

		}).AddTo(this);
	}
    
    void FadeInComplete(bool hasElementsInQueue) 
    {        
        // The prompt appears only when the canvas reports nothing left in its queue and the flag
        // is not set.
        if (!hasElementsInQueue && !dontAskForReview)
        {
            GameScene.AskForReview();
        }
    }
	
	void HideComplete()
	{
		DoClose();
		
		mHiding = false;
		mVisible = false;
		// Gives back the HUD input that ShowCanvas took away.
		PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.interactable = true;
        PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.blocksRaycasts = true;
	}

	void DoClose()
	{
        // Blanks the main camera before the next scene loads.
        GameCamera.mainCamera.backgroundColor = Color.black;
        GameCamera.mainCamera.clearFlags = CameraClearFlags.SolidColor;
        GameCamera.mainCamera.cullingMask = 0;
		
		if (!mStartGame)
		{
			// Only the menu path sets the interstitial and ad flags.
			GameScene.MayShowInterstitial = true;
			MainMenu.AdQueued = true;
			SingletonDataObject<GameDataManager>.Active.LaunchMenu();
		}
		else
		{
			SingletonDataObject<GameDataManager>.Active.LaunchGame();
		}	
	}
	
	void DoShow()
	{
	}
	
	IEnumerator DoSetActive()
	{
		// Waits one frame before activating the canvas.
		yield return null;
        canvas.gameObject.SetActive(true);
	}

	void ShowCanvas()
	{	
		// A second game-over event while the screen is showing does nothing.
		if (mVisible)
        {
            return;
        }
		
		DoShow();
        StartCoroutine(DoSetActive());
		
		mVisible = true;
		PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.interactable = false;
		PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.blocksRaycasts = false;
		
		AnalyticsProvider.CustomEvent("menu.gameover");
	}
	
	public void Hide()
	{
		// Repeated presses while hidden or already closing never call Close twice.
		if (!mVisible || mHiding)
		{
			return;
		}

        canvas.blackOutFinal.SetActive(true);

		mHiding = true;
        canvas.Close();
	}
}
