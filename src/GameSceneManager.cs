/*
 * Runs one game scene from pre-game through play to game over, and publishes itself as the active
 * manager while the scene is playing. Awake registers the manager and allows only two state
 * transitions. It also wires TimeLocks, screen sleep and audio mixer snapshots to the start, pause
 * and game-over events. Start either begins the run at once or lets the screen sleep until
 * something else starts it; TriggerGameStart waits for the Autobahn to be ready, spawns the player
 * car and enters Playing. At game over a rewarded video offer may be shown, and
 * OnGameOverProcessed fires once however that offer ends.
 */
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using Solvaro;
using EasyEditor;
using UniRx;

[RequireComponent(typeof(Solvaro.SceneManager))]
[ExecuteInEditMode]
public class GameSceneManager : MonoBehaviour
{
	#region static

	/// <summary>
	/// Holds the current manager; it stays null until a manager's Awake runs in play mode, and
	/// OnDestroy sets it back to null when the active manager goes.
	/// </summary>
	static ReactiveProperty<GameSceneManager> msActive = new ReactiveProperty<GameSceneManager>();
	public static GameSceneManager Active { get { return msActive.Value; } }

	public static IObservable<GameSceneManager> Instance {
		// Emits every non-null active manager: each game scene load brings a new one, and the
		// AchievementManager, which lives on, watches each run through it. Because the source is a
		// ReactiveProperty, a subscriber that arrives after Awake still gets the current manager
		// at once.
		get { return msActive.Where(instance => instance != null); }
	}

	#endregion

	#region fields

	[InspectorAttribute(group = "General")]
	[SerializeField]
	[FormerlySerializedAs("m_GameManager")]
	GameDataManager m_GameData;

	[SerializeField]
	Autobahn m_Autobahn;

	[SerializeField]
	int m_StartLane = 3;

	[SerializeField]
	int m_TutorialStartLane = 3;

	[SerializeField]
	bool m_TriggerStart;

	public GameObject rocketStrikeAction;

	[SerializeField]
	[InspectorAttribute(group = "Game Start")]
	float m_StartPosition;

    [SerializeField]
    AudioMixerSnapshot m_PlayingMixer;

    [SerializeField]
    AudioMixerSnapshot m_PausedMixer;

    [SerializeField]
    float m_MixerFadeTime = 0.5f;

    [SerializeField]
    string m_GameStartAudio;

	/// <summary>
	/// Starts in PreGame; Awake registers only the transitions PreGame to Playing and Playing to
	/// GameOver.
	/// </summary>
	ReactiveStateMachine<GameState> mStateMachine = new ReactiveStateMachine<GameState>
															(GameState.PreGame);

	ReactiveBinaryState mPause = new ReactiveBinaryState(false);

	/// <summary>
	/// Together with the subject below, this makes game-over processing a one-time event: the
	/// subject gets a single true and then completes.
	/// </summary>
	bool mGameOverProcessed = false;
	Subject<bool> mGameOverProcessedSubject = new Subject<bool>();

	/// <summary>
	/// Holds achievement names in the order they were queued, except "_Reward", which
	/// QueueAchievement puts at the front.
	/// </summary>
	List<string> mQueuedAchievements = new List<string>();

	#endregion

	#region properties

	[HideInInspector]
	public ReactiveProperty<PlayerCar> playerCar = new ReactiveProperty<PlayerCar>();

	public Autobahn autobahn { get { return m_Autobahn; } }

	public bool TriggerStart { get { return m_TriggerStart; } }

	/// <summary>
	/// Returns a copy, so callers cannot change the queue through it.
	/// </summary>
	public string[] QueuedAchievements { get { return mQueuedAchievements.ToArray(); } }

	public AudioMixerSnapshot PlayingMixer { get { return m_PlayingMixer; } }

    public AudioMixerSnapshot PausedMixer { get { return m_PausedMixer; } }

    public ReactiveStateMachine<GameState> StateMachine { get { return mStateMachine; } }

	public IBinaryStateObservable Pause { get { return mPause; } }

	/// <summary>
	/// False when no manager is active; otherwise true in both Playing and GameOver.
	/// </summary>
	public static bool GameStarted {
		get {
			var instance = msActive.Value;
			return instance != null && instance.mStateMachine.CurrentState != GameState.PreGame;
		}
	}
	public static bool GameOver {
		get {
			var instance = msActive.Value;
			return instance != null && instance.mStateMachine.CurrentState == GameState.GameOver;
		}
	}
	/// <summary>
	/// Needs an active manager, because unlike the two properties above it reads msActive.Value
	/// without a null check.
	/// </summary>
	public static bool Paused { get {
			var instance = msActive.Value;
			return instance.Pause.Enabled;
		} }

	public IObservable<GameState> OnGameStart { 
		get { return mStateMachine.OnStateEnter(GameState.Playing); } }

	public IObservable<GameState> OnGameOver { 
		get { return mStateMachine.OnStateEnter(GameState.GameOver); } }

	/// <summary>
	/// Emits true once and then completes, the first time GameOverProcessed runs.
	/// </summary>
	public IObservable<bool> OnGameOverProcessed { get { return mGameOverProcessedSubject; } }

    #endregion

    #region MonoBehavior

    void Awake()
    {
        // ExecuteInEditMode makes Awake run in the editor as well; all the wiring below is for
        // play mode only.
        if (!Application.isPlaying) return;

        msActive.Value = this;
        m_GameData.MakeActive();

        // Setup game start state
        mStateMachine.AllowTransition(GameState.PreGame, GameState.Playing);
        mStateMachine.AllowTransition(GameState.Playing, GameState.GameOver);

		// TimeLock to keep the game locked in Solvaro Scene Manager
		TimeLock initialLock = gameObject.AddComponent<TimeLock>();
		// Holds time from Awake until the scene manager reports its first frame, where
		// AfterFirstFrame unlocks it.
		initialLock.Lock();

		// Events for game start
		SceneManager sceneManager = GetComponent<SceneManager>();
		// With TriggerStart set, the first frame is held back until WaitAndTriggerStart releases
		// it, one frame after the car is spawned and Playing is entered.
		if (m_TriggerStart)
			sceneManager.DelayFirstFrame(true);
		sceneManager.AfterFirstFrame.Subscribe(_ => {
			initialLock.Unlock();
            if (m_PlayingMixer != null)
                m_PlayingMixer.TransitionTo(m_MixerFadeTime);
            AudioExtensions.PlayAudio(m_GameStartAudio);
		}).AddTo(this);

		// Event for game pause
		TimeLock pauseTimeLock = gameObject.AddComponent<TimeLock>();
		// Pause has its own TimeLock, separate from the start and game-over locks, so each can
		// hold time without clearing the others. On resume, the screen is kept awake and the
		// playing mix restored only if the run has started; before that, resume only lifts the
		// lock.
		mPause.Changed.Subscribe(paused => {
			pauseTimeLock.SetLock(paused);
			if (paused)
			{
				ScreenLock.AllowSleep();
                if (m_PausedMixer != null)
                    m_PausedMixer.TransitionTo(m_MixerFadeTime);
			}
			else if (GameStarted)
			{
				ScreenLock.StayAwake();
                if (m_PlayingMixer != null)
                    m_PlayingMixer.TransitionTo(m_MixerFadeTime);
			}
		}).AddTo(this);

		// Event for game start
		OnGameStart.Subscribe(_ => ScreenLock.StayAwake()).AddTo(this);

		// Events for game end
		TimeLock gameOverTimeLock = gameObject.AddComponent<TimeLock>();
		// The game-over lock is taken and never released here, so time stays locked once the run
		// ends.
		OnGameOver.Subscribe(_ => {
			gameOverTimeLock.Lock();
			ScreenLock.AllowSleep();

			if (this.m_PausedMixer != null)
				this.m_PausedMixer.TransitionTo(m_MixerFadeTime);

			// The offer is shown only when a RewardedVideoController exists, reports a post-game
			// video available, and a TVPanel exists; in every other case processing finishes at
			// once.
			bool showPostGameOffer = false;
            if (RewardedVideoController.Instance != null)
            {
                showPostGameOffer = RewardedVideoController.Instance.CheckPostGameRewardedVideoAvailability();
            }
            if (showPostGameOffer && TVPanel.Instance!= null)
            {
                RewardedVideoController.Instance.PostGameOfferShown();
                RewardConstants.RewardType rewardType = RewardedVideoController.Instance.RewardType;
                int rewardAmount = RewardedVideoController.Instance.RewardAmount;

                TVPanel.Instance.SetRewards(rewardType, rewardAmount);
                // The first callback plays the video and the second handles a refusal; every path
                // through both ends in GameOverProcessed.
                TVPanel.Instance.Show(()=>{
                    RewardedVideoController.Instance.StartPlaying("postgame");
                    GameScene.ShowRewardedVideo((bool success)=>{
                        // The reward is credited and the achievement queued only when the video
                        // reports success; processing finishes either way.
                        if(success)
                        {
                            if(rewardType == RewardConstants.RewardType.Coins)
                            {
                                PlayerData.Instance.Coins.CreditAmount(rewardAmount);
                                PlayerData.Instance.CoinsEarned.AddAmount(rewardAmount);
                            }
                            else
                            {
                                PlayerData.Instance.Dynamite.PurchaseItem(rewardAmount,null,0L);                                          
                            }   
                            // The run's coins were saved at game over, before the video: save the reward too.
                            PlayerData.Instance.Synchronize();
                            TVPanel.Instance.OnSuccess(); 
                            // "_Reward" goes to the front of the achievement queue, ahead of
                            // anything queued during the run.
                            GameSceneManager.Active.QueueAchievement("_Reward");
                            RewardedVideoController.Instance.RewardAccepted("postgame");
                            GameOverProcessed();
                        }
                        else
                        {
                            // Clears the blackout as after a watched video.
                            TVPanel.Instance.OnSuccess();
                            GameOverProcessed();
                        }
                    });
                },
                ()=>{ 
                    RewardConstants.RewardVideoDenied();
                    GameOverProcessed();
                });
            }
            else
            {
                Debug.Log("[GameSceneManager] didnt find RewardedVideoController");
                GameOverProcessed();
            }
			
		}).AddTo(this);


		// Create achievement manager
		SingletonObject<AchievementManager>.Create();
	}

	IEnumerator Start()
	{
		if (Application.isPlaying)
		{
			// The PreGame GameCanvas creator script will load the volume from file.
			if (AudioVolumeController.Active == null)
				AudioListener.volume = GameSettings.MaxVolume;

            Car overwritePrefab = null;
			PlayerCar overwritePlayerCar = null;


			if (overwritePrefab != null)
            {
				overwritePlayerCar = overwritePrefab.GetComponent<PlayerCar>();
				if (overwritePlayerCar == null)
					m_Autobahn.overwriteCar = overwritePrefab;
			}

			// overwritePlayerCar stays null with the values set above, so TriggerStart decides
			// whether the run starts immediately.
			if (overwritePlayerCar != null || m_TriggerStart)
			{
				// Starting game, press play button
				TriggerGameStart(overwritePlayerCar);
			}
			else
			{
                // Waiting one frame lets a start triggered elsewhere in the same frame take effect
                // before the check below.
                yield return null;

                if (!GameStarted)
					ScreenLock.AllowSleep();
			}
        }
    }
    
    void OnDestroy()
    {
        // Clears the slot only while it still points here, so destroying an old scene's manager
        // cannot wipe a newer manager that set itself in its own Awake.
        if (msActive.Value == this)
            msActive.Value = null;
    }


    /// <summary>
    /// On a device, sending the app to the background pauses the game; PauseGame ignores this
    /// unless the state is Playing.
    /// </summary>
    void OnApplicationPause(bool pause)
    {
        if (!Application.isPlaying) return;

        // should not be paused when the editor pauses
        if (Application.isEditor) return;

        if (pause) {
            PauseGame();
		}
    }

	#endregion
	/// <summary>
	/// Every game-over path calls this, so it must tolerate repeats; a second call returns at the
	/// flag.
	/// </summary>
	void GameOverProcessed()
	{
		if (mGameOverProcessed)
			return;
		mGameOverProcessed = true;
		mGameOverProcessedSubject.OnNext(true);
		mGameOverProcessedSubject.OnCompleted();
	}
	#region private

	/// <summary>
	/// Nothing happens until the Autobahn emits OnReady, and AddTo ties the subscription to this
	/// component's lifetime.
	/// </summary>
	void TriggerGameStart(PlayerCar overwritePrefab)
	{
		m_Autobahn.OnReady.Subscribe(autobahn =>
		{
			MainMenu.StartQueued = false;

			// Create player car and spawn it in the start lane
			AutobahnPart part = autobahn.GetPart(m_StartPosition);

            // Players with no recorded game time get the tutorial lane; both fields default to 3,
            // so the choice only matters if they are set differently in the inspector.
            int laneIndex = PlayerData.Instance.GameTime.TotalValue > 0 ? m_StartLane : m_TutorialStartLane;

            Dictionary<string, object> gameArgs = new Dictionary<string, object>();

            Vector3 carPos = part.GetCarPosition(m_StartPosition, laneIndex);
            Quaternion carRot = part.GetCarRotation(m_StartPosition);

			PlayerCar playerCar = null;
			if (overwritePrefab == null)
            {
                CarSelection selection = m_GameData.SelectedCar;
                playerCar = m_GameData.SpawnCar(selection, carPos, carRot);
                
                // The analytics args carry the car's model name and the selection's configuration;
                // "num" is added after the state change.
                gameArgs["car"] = playerCar.unlockable.modelName;
                selection.configuration.AddToEventParams(gameArgs);

            } else {
                playerCar = Instantiate(overwritePrefab, carPos, carRot);
            }
            
			// Car makes itself active on enable
			playerCar.MakeActive();

			// Init player car on Autobahn
            autobahn.InitPlayerCar(playerCar.gameObject, m_StartPosition, laneIndex);

			// Only called when car exists and is initialized
			mStateMachine.ChangeState(GameState.Playing);

			// Releases the first-frame hold one frame later, which lets AfterFirstFrame unlock
			// time and start the game audio.
			StartCoroutine(WaitAndTriggerStart());

            gameArgs["num"] = (int)PlayerData.Instance.GamesPlayed.TotalValue;
            AnalyticsProvider.LogGameStartWithArgs("default", gameArgs);

        }).AddTo(this);
	}

	IEnumerator WaitAndTriggerStart()
	{
		yield return null;

		// Undoes the DelayFirstFrame(true) that Awake set when TriggerStart is on.
		GetComponent<SceneManager>().DelayFirstFrame(false);
	}

    public void PauseGame()
    {
		// Only a game in Playing can be paused, so neither pre-game nor game over is ever paused;
		// ResumeGame has no such check.
		if (mStateMachine.CurrentState != GameState.Playing)
			return;

		mPause.Enable();
    }

    public void ResumeGame()
    {
		mPause.Disable();
	}

	public void QueueAchievement(string name)
	{
		// For example, queueing "A", "B" and then "_Reward" gives ["_Reward", "A", "B"]; duplicate
		// names are kept.
		if(name == "_Reward")
		{
			mQueuedAchievements.Insert(0, name);
		}
		else
		{
			mQueuedAchievements.Add(name);	
		}
	}

	#endregion
}
