/*
 * Shows a pause overlay whenever the game scene's pause observable fires, then resumes play,
 * restarts the level or returns to the menu. With a PauseCanvas assigned, the button handlers set
 * the exitOnClose and exitToMenu flags and call Hide, which closes the canvas. The canvas's hidden
 * callback then runs DoClose, which reads those flags to pick resume, relaunch or menu. Without a
 * canvas, a PauseScreen panel is opened through ScreenManager and wired up on each Show instead.
 * mVisible and mHiding stop Show and Hide from acting twice.
 */
using Solvaro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;

public class PauseMenu : MonoBehaviour
{
    #region Screen

    public string screenName = "PauseMenu";
    public PauseCanvas canvas;
    public GameObject FirstSelectedGO;

    #endregion

    #region Variables

    /// <summary>
    /// True from Show until HideComplete; Show returns early while it is set, and Hide does nothing
    /// unless it is set.
    /// </summary>
    public bool mVisible;
    private bool mHiding;
    /// <summary>
    /// Set by the canvas buttons before Hide: exitOnClose picks leaving over resuming, and
    /// exitToMenu, read only when leaving, picks the menu over a fresh game launch.
    /// </summary>
    private bool exitOnClose;
    private bool exitToMenu;

    #endregion
    #region Unity Methods

    private void Awake()
    {
        if (canvas != null)
        {
            // The canvas starts inactive; Show activates it.
            canvas.gameObject.SetActive(false);

            canvas.OnShown += FadeInComplete;
            canvas.OnHidden += HideComplete;

            canvas.OnClosing += () =>
            {
                // The playing mixer state is brought back only when resuming, over the canvas
                // fade-in duration.
                if (!exitOnClose && canvas != null && GameSceneManager.Active.PlayingMixer != null)
                {
                    GameSceneManager.Active.PlayingMixer.TransitionTo(canvas.fadeInDuration);
                }
            };

            canvas.OnBackBtnClick += () =>
            {
                exitToMenu = true;
                exitOnClose = true;
                Hide();
            };

            canvas.OnRestartBtnClick += () =>
            {
                exitToMenu = false;
                exitOnClose = true;
                Hide();
            };

            canvas.OnResumeBtnClick += () =>
            {
                exitOnClose = false;
                Hide();
            };
        }
    }

    void Start()
    {
        // AddTo ties the subscription to this component, so it ends when the object is destroyed.
        GameSceneManager.Active.Pause.OnEnable.Subscribe(_ => { Show(); }).AddTo(this);
    }

    #endregion


    #region Animation Events

    /// <summary>
    /// Happens after the screen fades in
    /// </summary>
    private void FadeInComplete()
    {
        GameScene.CacheInterstitial();
        EventSystem.current.SetSelectedGameObject(FirstSelectedGO);
    }

    /// <summary>
    /// Happens after the screen fades out
    /// </summary>
    void HideComplete()
    {
        DoClose();

        mHiding = false;
        mVisible = false;

        // Re-enables the HUD input that Show turned off.
        PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.interactable = true;
        PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.blocksRaycasts = true;

        // When leaving, the canvas stays active while DoClose starts the scene transition.
        if (!exitOnClose)
        {
            canvas.gameObject.SetActive(false);
        }
    }


    #endregion

    #region Methods

    private void Show()
    {
        if (mVisible)
        {
            return;
        }

        if (canvas != null)
        {
            DoShow();

            PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.interactable = false;
            PlayerHUD_uGUI.Instance.playerHUDCanvasGroup.blocksRaycasts = false;
            canvas.gameObject.SetActive(true);
            mVisible = true;

            EventSystem.current.SetSelectedGameObject(FirstSelectedGO);

            AnalyticsProvider.CustomEvent("menu.pause");
        }
        else
        {
			// Open the built in menu version
            var tScreen = ScreenManager.Active.OpenPanel(screenName);

            PauseScreen tPauseScreen = tScreen.AssertComponent<PauseScreen>();
			// The handlers below capture this local. Only the play button sets it, so the game
			// resumes only if the panel was closed that way.
			bool resumeOnClose = false;

            tPauseScreen.OnPlayBtnClick += () =>
            {
				resumeOnClose = true;
                ScreenManager.Active.CloseCurrent();
            };

            tPauseScreen.OnRestartBtnClick += () =>
            {
                // Restart relaunches the game and lets the transition continue only after the new
                // level's first frame.
                TransitionManager.StartTransition((Transition transition) =>
                {
                    var tLevel = GameDataManager.Active.LaunchGame();
                    if (transition != null)
                        tLevel.AfterFirstFrame().Subscribe(l => transition.Continue());
                });
            };

            tPauseScreen.OnHomeBtnClick += () =>
            {
                TransitionManager.StartTransition((Transition transition) =>
                {
                    GameDataManager.Active.LaunchMenu();
					MenuSceneManager.initiallyOpen = "CarMenu";
                    if (transition != null)
                        transition.Continue();
                });
            };

            tPauseScreen.OnDisabled += () =>
            {
                if (resumeOnClose)
                {
                    GameSceneManager.Active.ResumeGame();
                }
            };
        }
    }
    private void Hide()
    {
        if (!mVisible ||
            mHiding)
        {
            return;
        }

        // Leaving with no blackout object skips the canvas close and goes straight to DoClose.
        // mHiding stays set, so later Hide calls return.
        if(exitOnClose && canvas.blackOutFinal == null)
        {
            mHiding = true;
            DoClose();
            return;
        }

        if (exitOnClose && canvas.blackOutFinal != null)
        {
            // The blackout is turned on before the canvas starts closing.
            canvas.blackOutFinal.SetActive(true);
        }

        mHiding = true;
        // The rest of the work happens in HideComplete, which is subscribed to OnHidden.
        canvas.Close();
    }

    #endregion

	#region Delegate methods

	private void DoShow()
    {
    }

    /// <summary>
    /// Acts on the flags set by the button handlers. When leaving, it starts a transition to the
    /// menu or to a fresh game launch and continues it right away. Otherwise the paused game
    /// resumes.
    /// </summary>
    private void DoClose()
    {
        if (exitOnClose)
        {

            if (exitToMenu)
            {
                TransitionManager.StartTransition((Transition transition) =>
                {
                    GameDataManager.Active.LaunchMenu();

                    if (transition != null)
                        transition.Continue();
                });
            }
            else
            {
                TransitionManager.StartTransition((Transition transition) =>
                {
                    GameDataManager.Active.LaunchGame();

                    if (transition != null)
                        transition.Continue();
                });
            }
        }
        else
        {
            GameSceneManager.Active.ResumeGame();
        }
    }

	#endregion

}
