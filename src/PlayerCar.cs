using UniRx;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using EasyEditor;
using Fabric.Crashlytics;
using InControl;

[RequireComponent(typeof(Car))]
public class PlayerCar : MonoBehaviour  {
    [EasyEditor.Inspector( group = "Prefab Settings" )]
    public float cameraDistance = msDefaultCameraDistance;
	public float defaultCameraDistance = msDefaultCameraDistance;
	[HideInInspector]
	public float cameraTargetDistance = msDefaultCameraDistance;
	[NonSerialized]
	public Quaternion cameraRotation0 = new Quaternion();
	[NonSerialized]
	public Quaternion cameraRotation1 = new Quaternion();

	public static readonly float msDefaultCameraDistance = -8.5f;

	public static readonly string[] ksTestableCars = new string[] {
		"Coupe", "CopCar", "Pickup", "IceTruck", "Hackervan", "Hovercraft"
	};

	public static readonly int ksRocketsNeeded = 3;	

    private static readonly string TooltipName = "MoveTooltip";


    [ReadOnly]
	[EasyEditor.Inspector(group="Player Settings")]
	public UnlockableCarInfo unlockable;
	public string modelName {
		get { return unlockable.modelName; }
	}
	public int unlockPrice {
		get { return unlockable.unlockPrice; }
	}
	public float speedGainPerMinute {
		get { return mCar.carInfo.speedGainPerMinute; }
	}
	public float maxSpeed {
		get { return mCar.carInfo.maxSpeed; }
	}
	public float damageMultiplicatorPosFact {
		get { return mCar.carInfo.damageMultiplicatorPosFact; }
	}
	[HideInInspector]
	private ReactiveProperty<bool> mHasAction = new ReactiveProperty<bool>(false);
	public ReactiveProperty<bool> hasAction {
		get { return mHasAction; }
	}
	[HideInInspector]
	private ReactiveProperty<float> mDamageCaused = new ReactiveProperty<float>(0f);
	public ReactiveProperty<float> damageCaused {
		get { return mDamageCaused; }
	}
	[HideInInspector]
	private ReactiveProperty<float> mGlobalMaxPeakAltitude = new ReactiveProperty<float>(0f);
	public ReactiveProperty<float> globalMaxPeakAltitude {
		get { return mGlobalMaxPeakAltitude; }
	}
	private ReactiveProperty<int> mRocketsCollected = new ReactiveProperty<int>(0);
	public IObservable<int> rocketsCollected {
		get { return mRocketsCollected; }
	}
	[HideInInspector]
	private ReactiveProperty<int> mCrashesTotal = new ReactiveProperty<int>(0);
	public ReactiveProperty<int> crashesTotal {get {return mCrashesTotal;}}
	[HideInInspector]
	private ReactiveProperty<ELong> mCoinsCollectedRProp = new ReactiveProperty<ELong>(0L);
	public ReactiveProperty<ELong> coinsCollectedRProp {
		get { return mCoinsCollectedRProp; }
	}
	[HideInInspector]
	public ELong coinsEarned = 0L;
	[HideInInspector]
	public ELong coinsEarnedInGame = 0L;
    [HideInInspector]
    public ELong coinsCollected {
        get { return coinsCollectedRProp.Value; }
        set { coinsCollectedRProp.Value = value; }
    }
    [HideInInspector]
    public ReactiveProperty<int> mPoliceEscape = new ReactiveProperty<int>(0);
	public ReactiveProperty<int> policeEscape {
		get { return mPoliceEscape; }
	}
	public float raceStartDuration = 2.6f;

	private List<CrashedCar> mCarsCrashed = new List<CrashedCar>();
	private List<CrashedCar> mActualCarsCrashed = new List<CrashedCar>();
	private Subject<List<CrashedCar>> mActualCarsCrashedChanged =
		new Subject<List<CrashedCar>>();
	private ReactiveProperty<bool> mCheckForDive = new ReactiveProperty<bool>(false);

	private struct TouchInfo {
		public int touchId;
		public Vector2 startPos;
		public float startTime;

		public TouchInfo(int touchId, Vector2 startPos, float startTime) {
			this.touchId = touchId;
			this.startPos = startPos;
			this.startTime = startTime;
		}
	}

	public struct CrashedCar {
		public string type;
		public ELong num;
	}

	private List<TouchInfo> mTouches = new List<TouchInfo>();

	private float minMove = 15;
	private float mRestVel = 2f;
	private float mRestMinTime = 2f;
	private float mRestCounter = 0f;
	private float mSpeed = 0f;
	private bool mSpeedControl = true;
	private bool mHasSteered;
	private float mLastSwipeAction;
	public bool treeCrashed = false;
	public Material material;
	public Explosion tntExplosion;
	private float materialDefaultBrightness = 0.75f;
    private float materialDeactiveBrightness = 0.3f;

    private Car mCar;

	[HideInInspector]
	public int treesCrashed = 0;
	[HideInInspector]
	public int crashesWithPlayer = 0;
	[HideInInspector]
	public int crashesActive = 0;

	private float mGameTime;
	private bool coinsProcessed = false;
	[HideInInspector]
	public long ExpEarnedThisRound;
	[HideInInspector]
	public long ExpAchievedThisRound;

	private float mMultiplicatorReducer = 0f;
	public float MultiplicatorReducer {
		get { return mMultiplicatorReducer; }
		set { mMultiplicatorReducer = value; }
	}
	public float DamageMultiplicator {
		get { return 1f + (mCar.ScoredBahnPosition - mMultiplicatorReducer) * damageMultiplicatorPosFact; }
	}
	public int CoinsFact {
		get { return PlayerData.Instance.CoinDoubler ? 2 : 1; }
	}

	public bool SpeedControlEnabled {
		get { return mSpeedControl; }
	}

	public ReactiveProperty<bool> CheckForDive { get { return mCheckForDive; } }
	public Subject<List<CrashedCar>> ActualCarsCrashedChanged {
		get { return mActualCarsCrashedChanged; }
	}

	public AudioSource engineStartAudioSource;
	public AudioClip engineStartSound;
	public AudioClip engineLoopSound;
	public int engineLoopDelay;
	public AudioClip raceStartSound;

	public Car car { get { return mCar; } }

	public static PlayerCar active {
		get {
			if (GameSceneManager.Active != null) {
				return GameSceneManager.Active.playerCar.Value;
			}
			return null;
		}
	}
	public bool IsActivePlayerCar {
		get { return GameSceneManager.Active != null && GameSceneManager.Active.playerCar.Value == this; }
	}

	public float ControlledSpeed { get { return mSpeed; } }

	public bool IsUnlocked {
		get {
			return unlockPrice <= 0 || PlayerData.Instance.IsItemUnlocked(modelName);
		}
	}

    void SetColor(GameObject mesh, Color c)
    {
        if (mesh == null || material == null) return;

        Renderer[] renderers = mesh.GetComponentsInChildren<Renderer>();

        foreach (Renderer rend in renderers)
        {
            for(int i = 0; i < rend.materials.Length; ++i)
            {
                Material mat = rend.materials[i];
                mat.SetColor("_Color", c);
            }
        }
    }
	public void UpdateMaterial(GameObject mesh)
	{
        float brightness = IsUnlocked ? materialDefaultBrightness : materialDeactiveBrightness;

        SetColor(mesh, new Color(brightness, brightness, brightness));
	}

	public void CarCrashed(string carType, string actualCarType) {
		crashesTotal.Value++;
		if (string.IsNullOrEmpty(carType))
			return;

		int i = 0;
		for (; i < mActualCarsCrashed.Count; i++) {
			CrashedCar crashed = mActualCarsCrashed[i];
			if (crashed.type == carType)
				break;
		}
		if (i < mActualCarsCrashed.Count) {
			CrashedCar c = mActualCarsCrashed[i];
			c.num = (int)c.num + 1;
			mActualCarsCrashed[i] = c;
		} else {
			var c = new CrashedCar();
			c.type = carType;
			c.num = 1;
			mActualCarsCrashed.Add(c);
		}
		mActualCarsCrashedChanged.OnNext(mActualCarsCrashed);

        if (actualCarType == "WoodTruck")
        {
            PlayerData.Instance.numWoodTrucks.AddAmount();
        }

		i = 0;
		for(; i < mCarsCrashed.Count; i++) {
			CrashedCar crashed = mCarsCrashed[i];
			if(crashed.type == carType) break;
		}

		if (i < mCarsCrashed.Count) {
			CrashedCar c = mCarsCrashed[i];
			c.num = (int)c.num + 1;
			mCarsCrashed[i] = c;
		}
		else {
			var c = new CrashedCar();
			c.type = carType;
			c.num = 1;
			mCarsCrashed.Add(c);
		}
		
        if (HitList.Instance != null) {
		    HitList.Instance.UpdateHitList(carType, (int)mCarsCrashed[i].num);
        }

        while (i > 0)
        {
			if (mCarsCrashed[i - 1].num >= mCarsCrashed[i].num)
				break;

			CrashedCar c = mCarsCrashed[i];
			mCarsCrashed[i] = mCarsCrashed[i-1];
			mCarsCrashed[i-1] = c;

			i--;
		}

        if (HitList.Instance != null)
		{
			HitList.Instance.UpdateHitListOrder (mCarsCrashed);
		}
    }

	void Awake() {
		mCar = GetComponent<Car>();
		if (mCar.engineAudioSource != null)
			mCar.engineAudioSource.volume = 0.25f;

        if (PlayerPrefs.GetInt(TooltipName, 0) == 0 && Tooltip.Instance != null)
        {
            if (GamePlatform.IsButtonRemoteTV)
            {
                Tooltip.Instance.tooltip = (TooltipName + "_TV").l();
            }
            else
            {
                Tooltip.Instance.tooltip = TooltipName.l();
            }
            mMoveTooltipShown = true;
        }

        if (Application.isPlaying && GameSceneManager.Active != null)
        {
            GameSceneManager.Active.OnGameStart.Subscribe(_ =>
            {
                Debug.Log("OnGameStart triggered");
                SendMessage("OnGameStart", null, SendMessageOptions.DontRequireReceiver);

            })
            .AddTo(this);
        }
    }

    bool mMoveTooltipShown;
    void HideTooltip(bool success=true)
    {
        if (mMoveTooltipShown)
        {
            if (success)
            {
                PlayerPrefs.SetInt(TooltipName, 1);
            }
            Tooltip.DestroyTooltip();
            mMoveTooltipShown = false;
        }
    }    

	void Start() {
		damageCaused.Value = 0f;
		cameraDistance = defaultCameraDistance;
		crashesActive = 0;
		crashesTotal.Value = 0;
		treeCrashed = false;
        
        //wheel mesh controller enabled / disabled
        WheelMeshController[] wheelMeshControllers =
            GetComponentsInChildren<WheelMeshController>();

        foreach( var c in wheelMeshControllers )
        {
            c.enabled = false;
		}

        Rigidbody rb = GetComponent<Rigidbody>();
        if(rb != null)
        {
            rb.collisionDetectionMode = CollisionDetectionMode.Continuous; 
            rb.useGravity = false;
        }
	}
		

    public void OnSceneCleanUp()
	{
        if (GameSceneManager.Active != null &&
            GameSceneManager.Active.playerCar.Value == this &&
            mCar.BahnPosition > 0f)
        {
            if (!coinsProcessed)
            {
                var args = BuildAnalyticsArgs();
                AnalyticsProvider.LogGameEndWithArgs("default", mCar.BahnPosition, false, args);

                ProcessCoins(saveVault: true);
            }

            GameSceneManager.Active.playerCar.Value = null;
        }        
    }

    Dictionary<string, object> BuildAnalyticsArgs()
    {
        var args = new Dictionary<string, object>();
        args["car"] = modelName;
        args["num"] = (int)PlayerData.Instance.GamesPlayed.TotalValue;
        args.Add("c", (int)coinsCollected / CoinsFact);
        args.Add("nc", crashesTotal.Value);
        args.Add("d", (int)damageCaused.Value);
        args.Add("t", (int)mGameTime);
        if (mCar.HasCrashed)
        {
            args.Add("tc", (int)mTimeOfPlayerCrash);
        }
        return args;
    }

    void ProcessCoins(bool saveVault = true) {
        if (coinsProcessed == true)
            return;

        PlayerData.Instance.Coins.CreditAmount(coinsCollected + coinsEarned);

        coinsProcessed = true;
        if (coinsCollected > 0L)
        {
            AnalyticsProvider.LogResourceEvent(AnalyticsProvider.ResourceFlowType.Source, "Coins", (int)coinsCollected, "Continuity", "coinsCollected");
        }
        if (coinsEarned > 0L)
        {
            AnalyticsProvider.LogResourceEvent(AnalyticsProvider.ResourceFlowType.Source, "Coins", (int)coinsEarned, "Continuity", "coinsEarned");
        }

        PlayerData.Instance.CoinsEarned.AddAmount(coinsCollected + coinsEarned);
		PlayerData.Instance.CoinsCollected.AddAmount(coinsCollected);
		PlayerData.Instance.GamesPlayed.AddAmount(1);
        

        if (mCar.Autobahn == null || !mCar.Autobahn.tutorialMode)
            PlayerData.Instance.GameTime.AddAmount((long)mGameTime);

        double coinsPerMinute = PlayerData.Instance.CoinsEarned.TotalValue /
            (PlayerData.Instance.GameTime.TotalValue / 60.0);

        if (saveVault)
            PlayerData.Instance.Synchronize();
    }


    public void MakeActive()
	{
		GameSceneManager.Active.playerCar.Value = this;
	}
		

	public void UpdateStats()
	{
	    long best = PlayerData.Instance.Best.ValueLong;

	    long score = (long)mCar.ScoredBahnPosition;
	    if (score > best) {
	    	PlayerData.Instance.Best.Value = score;
	    }

        PlayerData.Instance.Total.AddAmount(score);
	}

	public void EnableSpeedControl() {
		if (mSpeedControl) return;
		mCar.speed = mSpeed;
		mSpeedControl = true;
	}

	public void DisableSpeedControl() {
		mSpeedControl = false;
	}

    void ExplodeTNT()
    {
        if (car.HasCrashed != true)
            return;

        if (Time.timeScale == 0f)
        {
            return;
        }

        if (PlayerData.Instance.Dynamite.UseItem(1) == 1)
        {
            Transform target = transform;
            CrashCamController cc = CrashCamController.Instance;
            if (cc != null)
            {
                CircleTarget ct = cc.GetComponent<CircleTarget>();
                if (ct != null)
                {
                    if (ct.target != null)
                        target = ct.target;
                    else if (ct.lastTarget != null)
                        target = ct.lastTarget;
                }
            }          

            Instantiate(tntExplosion, target.position, Quaternion.identity);
            mDynamiteUsed++;

            if (mDynamiteUsed == 1)
            {
                AnalyticsProvider.CustomEvent("dynamite.used");
            }
        }
        else
        {
            MasterAudio.PlaySound(MasterAudio.SoundType.FailedSound);
        }
    }

    private int FindTouch(int touchId) {
		for (int i = mTouches.Count, j = 0; j < i; j++) {
			if (mTouches[j].touchId == touchId) {
				return j;
			}
		}
		return -1;
	}

	private void AddTouch(TouchInfo touch) {
		int ind = FindTouch(touch.touchId);
		if (ind != -1) {
			mTouches[ind] = touch;
		} else {
			mTouches.Add(touch);
		}
	}

	private void RemoveTouch(int touchId) {
		for (int i = mTouches.Count, j = 0; j < i; j++) {
			if (mTouches[j].touchId == touchId) {
				mTouches.RemoveAt(j);
				break;
			}
		}
	}

    void HandleSteer()
    {
        HideTooltip(true);

        if (!mHasSteered)
        {
            AnalyticsProvider.CustomEvent("player.steered");
        }
        mHasSteered = true;
    }

    void FixedUpdate() {
        mCar.DoUpdate(Time.fixedDeltaTime);
    }

    void Update()
    {
        if (mMeshInterpolationStarted)
        {
            float a = InterpolationManager.InterpolationAlpha;
            mCar.meshTransform.position 
                = Vector3.LerpUnclamped(mMeshPos0, mMeshPos1, a);
            mCar.meshTransform.rotation 
                = Quaternion.LerpUnclamped(mMeshRot0, mMeshRot1, a);
        }
        UpdatePlayerCar();
    }

    void UpdatePlayerCar()
    {
		if (GameSceneManager.Active == null || GameSceneManager.Active.playerCar.Value != this)
			return;
		
		if (GameSceneManager.GameStarted)
			mGameTime += Time.deltaTime;

        if (mCar.Autobahn != null && !mCar.HasCrashed && mSpeedControl) {
                mCar.speed += speedGainPerMinute / 60f * Time.deltaTime;
                if (mCar.speed > maxSpeed) {
                    mCar.speed = maxSpeed;
                }
                mSpeed = mCar.speed;
        }
		if (mCar.BahnPosition <= 0)
			return;

        if (TimeManager.IsPaused || GameSceneManager.Paused)
        {
            return;
        }

        if (Input.GetKeyDown(KeyCode.A) || Input.GetKeyDown(KeyCode.LeftArrow) ||
			InputManager.ActiveControllerDevice.GetControl(InputControlType.DPadLeft).WasPressed ||
            InputManager.ActiveControllerDevice.LeftStickLeft.WasPressed) {
                horizontalSnap = true;
                mCar.ChangeLane(-1);
			HandleSteer();
		}
		if (Input.GetKeyDown(KeyCode.D) || Input.GetKeyDown(KeyCode.RightArrow) ||
			InputManager.ActiveControllerDevice.GetControl(InputControlType.DPadRight).WasPressed ||
            InputManager.ActiveControllerDevice.LeftStickRight.WasPressed) {
                horizontalSnap = true;
                mCar.ChangeLane(1);
			HandleSteer();
		}

        if (Input.GetAxis("Horizontal") == 0f)
        {
            horizontalSnap = false;
        }

		// Taps and swipes are broadcast: the power-up sits on the car's "PowerUp" child (Car.ReplacePowerUp).
		if (Input.GetKeyDown(KeyCode.Space) || Input.GetKeyDown(KeyCode.UpArrow)  ||
			InputManager.ActiveControllerDevice.GetControl(InputControlType.DPadUp).WasPressed ||
			InputManager.ActiveDevice.GetControl(InputControlType.Action1).WasPressed ||
			InputManager.ActiveDevice.GetControl(InputControlType.Action3).WasPressed ||
            InputManager.ActiveControllerDevice.RightTrigger.WasPressed) {
			BroadcastMessage("HandleTap", SendMessageOptions.DontRequireReceiver);
		}

		if (Input.GetKeyDown(KeyCode.Return) ||
			InputManager.ActiveDevice.GetControl(InputControlType.Action1).WasPressed ||
			InputManager.ActiveDevice.GetControl(InputControlType.Action3).WasPressed ||
            InputManager.ActiveControllerDevice.RightTrigger.WasPressed) {
            ExplodeTNT();
		}

		#if UNITY_TVOS
		#else
		if (!GamePlatform.IsTV || GamePlatform.isAppleTV) {
			for (int i = 0; i < Input.touchCount; i++) {
				Touch t = Input.GetTouch(i);
				if (t.phase == TouchPhase.Began) {
					float curTime = Time.realtimeSinceStartup;
					AddTouch(new TouchInfo(t.fingerId, t.position, curTime));
				} else if(t.phase == TouchPhase.Moved) {
					int index = FindTouch(t.fingerId);
					if (index != -1) {
						TouchInfo touch = mTouches[index];
						Vector2 motion = t.position - touch.startPos;
						if (motion.sqrMagnitude > minMove * minMove || (GamePlatform.isAppleTV && motion.sqrMagnitude > 0f)) {
							if (Mathf.Abs(motion.x) > Mathf.Abs(motion.y)) {
								if (motion.x < 0f) {
									mCar.ChangeLane(-1);
								}
								else {
									mCar.ChangeLane(1);
								}
								HandleSteer();
							}
							else {
								if (motion.y > 0f) {
									BroadcastMessage("OnSwipeUp", SendMessageOptions.DontRequireReceiver);
								}
							}
							mTouches.RemoveAt(index);
							mLastSwipeAction = Time.realtimeSinceStartup;
						}
					}
				} else if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) {
					int index = FindTouch(t.fingerId);
					if (index != -1) {
						TouchInfo startTouch = mTouches[index];
						float curTime = Time.realtimeSinceStartup;
						float marginY = 0.2f;
						float marginX = 0f;
						if (GamePlatform.isAppleTV ||
							startTouch.startPos.x > Screen.width * marginX && startTouch.startPos.x < Screen.width * (1f-marginX) &&
							startTouch.startPos.y > Screen.height * marginY && startTouch.startPos.y < Screen.height * (1f-marginY)) {
						if (curTime - startTouch.startTime < 0.3f &&
								curTime - mLastSwipeAction > 0.3f) {
								if (t.tapCount == 2) {
									BroadcastMessage("HandleDoubleTap", SendMessageOptions.DontRequireReceiver);
								}
								else {
									BroadcastMessage("HandleTap", SendMessageOptions.DontRequireReceiver);
								}
							}
						}
						mTouches.RemoveAt(index);
					}
				}
			}
			if (mTouches.Count > Input.touchCount) {
				for (int i = mTouches.Count-1; i >= 0; i--) {
					int touchId = mTouches[i].touchId;
					bool foundTouch = false;
					for (int j = 0; !foundTouch && j < Input.touchCount; j++) {
						Touch t = Input.GetTouch(j);
						if (t.fingerId == touchId) {
							foundTouch = true;
						}
					}
					if (!foundTouch) {
						mTouches.RemoveAt(i);
					}
				}
			}
		}
		#endif
    }

	private float mTimeOfPlayerCrash;
	private CrashedCar[] mActualCarsCrashedPrePlayerCrash;
	private float mDamageCausedPrePlayerCrash;
	private int mDynamiteUsed;

	private Hashtable GetCrashedCarList(CrashedCar[] lst) {
		var list = new Hashtable();
		for (int i = 0; i < lst.Length; i++) {
			list.Add(lst[i].type, (long)lst[i].num);
		}
		return list;
	}

	private string GetCrashedCarString(CrashedCar[] lst) {
		return string.Join(",", 
			(from l in lst
				from s in new string[] { l.type, l.num.ToString() }
				select s).ToArray());
	}

	PlayerValue GetBestCrashProperty()
	{
		if (GetComponent<Tank>() != null)
		{
			return PlayerData.Instance.BestCrashSecret;
		}

		return PlayerData.Instance.BestCrash;
	}

    bool horizontalSnap = false;

    void LateUpdate() {
		cameraDistance = Mathf.Lerp(cameraDistance, cameraTargetDistance, Time.deltaTime * 0.75f);
		cameraTargetDistance = defaultCameraDistance;
        if (mCar.Autobahn != null && !mCar.HasCrashed && mCar.ChangingLane == 0) {
           Lane lane = mCar.Autobahn.GetLane(mCar.Lane);
           if (lane != null) {
               Car c = lane.GetNextCar(mCar.BahnPosition);
               mCar.CheckCrashWithNextCar(c);
           }
        }
        if (car.HasCrashed) {
            float velSqrMag = GetComponent<Rigidbody>().velocity.sqrMagnitude;
            if (velSqrMag >= mRestVel * mRestVel) {
                mRestCounter = 0f;
            }
            else {
                mRestCounter += Time.deltaTime;
            }
            bool force = false;
            bool gameover = !GameSceneManager.GameOver &&
                ((crashesActive == 0 && mRestCounter > mRestMinTime &&
                !NotificationPanel.NotificationQueuedOrShowing &&
                CrashCamController.Instance.mostInterstingVal < 30000f) || force);
            if (gameover) {
                Crashlytics.SetKeyValue("gameState", "gameOver");
				
                var args = BuildAnalyticsArgs();
                AnalyticsProvider.LogGameEndWithArgs("default", mCar.BahnPosition, true, args);
				GameScene.LogEvent("GameOver", new string[]{ "car", modelName, "coins", coinsCollected.ToString() });
                
                var prop = GetBestCrashProperty();

				long damage = (long)damageCaused.Value;
                if (damage > prop.Value) {
                    prop.Value = damage;
                }

                string leaderBoardId = GameScene.gpgHighestDamage;
                if (GetComponent<Tank>() != null)
                {
                    leaderBoardId = GameScene.gpgHighestDamageSecret;
                }

                if (Social.localUser.authenticated && !Application.isEditor) 
                {
                    Social.ReportScore(prop.ValueLong,
					                   leaderBoardId, 
					                   (bool success) => {});
                }


                PlayerData.Instance.TotalCrashValue.AddAmount(damage);
                AchievementManager.Instance.StartGameOverProcessing(damage);

                coinsEarnedInGame = coinsEarned;
                long queued = AchievementManager.Instance.CoinsQueued;
                coinsEarned += queued;

                ExpEarnedThisRound = (crashesTotal.Value + 1) / 10 * 100;
                ExpAchievedThisRound = queued;

                PlayerData.Instance.EXPEarned.AddAmount(ExpEarnedThisRound + ExpAchievedThisRound);

                ProcessCoins(saveVault: false);
                treeCrashed = false;

                GameSceneManager.Active.StateMachine.ChangeState(GameState.GameOver);
                GameScene.CacheInterstitial();

                PlayerData.Instance.Synchronize();
            }
            crashesActive = 0;
        }
    }

    void OnCrashed() {
        var rb = GetComponent<Rigidbody>();
        if(rb != null)
        {
            rb.useGravity = true;
        }

        WheelMeshController[] wheelMeshControllers =
            GetComponentsInChildren<WheelMeshController>();

        foreach( var c in wheelMeshControllers )           
        {
            if(!c.isDetached)
            {
                c.enabled = true;
                c.CreateMeshCollider();
            }
		}

        HideTooltip(false);
		mTimeOfPlayerCrash = mGameTime;
		mDamageCausedPrePlayerCrash = damageCaused.Value;
        mActualCarsCrashedPrePlayerCrash = mActualCarsCrashed.ToArray();
		AnalyticsProvider.CustomEvent("player.crashed");
        GameScene.LogEvent ("PlayerCrashed");

        CrashCamController crashCamController = CrashCamController.Instance;
        crashCamController.crashStarted = true;
        crashCamController.forceSwitchToTarget(mCar.meshTransform, mCar);
        crashCamController.playerPosition = transform.position;
        StartCoroutine(TakeScreenshot());
            
        hasAction.Value = false;
    }

    IEnumerator TakeScreenshot()
    {
        yield return new WaitForSeconds(Time.fixedDeltaTime * 5);

        GameCamera theGameCamera = GameCamera.Instance;
        if (theGameCamera != null)
        {
            theGameCamera.screenshotQueued = true;
        }
    }     

    IEnumerator DoPlayStartEngineSound()
    {
        if (AudioVolumeController.Active == null)
        {
            AudioListener.volume = GameSettings.MaxVolume;
        }

        yield return new WaitForSeconds(0.5f);

        if (AudioVolumeController.Active == null)
        {
            AudioListener.volume = GameSettings.MaxVolume;
        }

        if (!GameSceneManager.GameStarted)
        {
            int sid = ++soundId;

            GetComponent<AudioSource>().volume = 0.25f;
            GetComponent<AudioSource>().loop = false;
            GetComponent<AudioSource>().clip = engineStartSound;
            GetComponent<AudioSource>().Play();

            yield return new WaitForSeconds(engineLoopDelay / 44100.0f);

            if (sid == soundId && !GameSceneManager.GameStarted)
            {
                engineStartAudioSource.volume = 0.25f;
                engineStartAudioSource.loop = true;
                engineStartAudioSource.clip = engineLoopSound;
                engineStartAudioSource.Play();

                if (GetComponent<AudioSource>().clip == engineStartSound)
                {
                    GetComponent<AudioSource>().Stop();
                }
            }
        }
    }
    private int soundId;
   
    public void PlayStartEngineSound()
    {
        StartCoroutine(DoPlayStartEngineSound());
    }

    public void StopEngineStartEngineSound()
    {
        engineStartAudioSource.Stop();
    }

    public void PlayStartRaceSound()
    {
        GetComponent<AudioSource>().volume = 1f;
        GetComponent<AudioSource>().loop = false;
        GetComponent<AudioSource>().clip = raceStartSound;
        GetComponent<AudioSource>().Play();
    }

    public void CheckForDiveBuddy()
    {
        mCheckForDive.Value = true;
    }

    public void CarDrowned()
    {
        PlayerData.Instance.numCarsUnderwater.AddAmount();
    }

    public void CollectRocket()
    {
        int numRockets = mRocketsCollected.Value + 1;
        if (numRockets >= ksRocketsNeeded)
        {
            Instantiate(GameSceneManager.Active.rocketStrikeAction);
            numRockets = 0;
            AnalyticsProvider.CustomEvent("game.action.rocketstrike");
        }
        mRocketsCollected.Value = numRockets;
    }

    public static bool CanTestDriveCar()
    {
        for (int i = 0; i < ksTestableCars.Length; i++) {
            if (!PlayerData.Instance.IsItemUnlocked(ksTestableCars[i])) {
                return true;
            }
        }
        return false;
    }

    public static PlayerCar PickRandomTestDriveCar()
    {
        double totalWeight = 0;
        for (int i = 0; i < ksTestableCars.Length; i++) {
            if (!PlayerData.Instance.IsItemUnlocked(ksTestableCars[i])) {
                totalWeight +=  1.0 / GameDataManager.Active.PlayerCars.GetObjectOrDefault(ksTestableCars[i]).unlockPrice;
            }
        }
        double pick = UnityEngine.Random.value * totalWeight;
        if (totalWeight <= 0) {
            return GameDataManager.Active.PlayerCars.GetObjectOrDefault(ksTestableCars[UnityEngine.Random.Range(0, ksTestableCars.Length)]);
        }
        double cumulativeWeight = 0;
        for (int i = 0; i < ksTestableCars.Length; i++) {
            if (!PlayerData.Instance.IsItemUnlocked(ksTestableCars[i])) {
                var t = GameDataManager.Active.PlayerCars.GetObjectOrDefault(ksTestableCars[i]);
                cumulativeWeight += 1.0 / t.unlockPrice;
                if (cumulativeWeight >= pick) {
                    return t;
                }
            }
        }
        return GameDataManager.Active.PlayerCars.GetObjectOrDefault(ksTestableCars[UnityEngine.Random.Range(0, ksTestableCars.Length)]);
    }



    #region InterpolationManager
    private bool mMeshInterpolationStarted = false;
    private Vector3 mMeshPos0;
    private Vector3 mMeshPos1;
    private Quaternion mMeshRot0;
    private Quaternion mMeshRot1;
    public void StartInterpolating(Vector3 newPos, Quaternion rotation)
    {
        if (mMeshInterpolationStarted) return;
        mCar.meshTransform.position = newPos;
        mCar.meshTransform.rotation = rotation;
        mMeshPos0 = newPos;
        mMeshPos1 = newPos;
        mMeshRot0 = rotation;
        mMeshRot1 = rotation;
        mMeshInterpolationStarted = true;
    }

    public void StopInterpolating()
    {
        if (!mMeshInterpolationStarted) return;
        mMeshInterpolationStarted = false;
    }

    public void UpdatePosition(Vector3 newPos, Quaternion rotation)
    {
        if (mMeshInterpolationStarted)
        {
            mMeshPos0 = mMeshPos1;
            mMeshRot0 = mMeshRot1;
            mMeshPos1 = newPos;
            mMeshRot1 = rotation;
        }
    }

    #endregion
}
