/*
 * Drives one vehicle along a segmented road, from pooled spawn through scripted lane travel to a
 * physics-driven crash and despawn. While the car is intact, DoUpdate advances its road position
 * by speed, looks up the current road part and places the rigidbody, the plain transform or the
 * truck from that part, adding a timed yaw for lane changes and a keyframed spin. Collisions,
 * triggers and the following-car check call Crash, which hands the car to physics, releases its
 * lane entries and starts CrashUpdateLoop; after that, DoUpdate only tracks the farthest road
 * position reached and checks for despawn. Contact, fall, explosion and water damage is scaled in
 * ApplyDamageForBody, shown as text and added to the active player's total. OnSpawned and
 * OnDespawned reset the shared state so pooled instances can be reused.
 */
using UnityEngine;
using System.Collections;
using PathologicalGames;
using EasyEditor;
using System;
using UniRx;

[DisallowMultipleComponent]
[SelectionBase]
public class Car : MonoBehaviour
{
	/// <summary>
	/// Layer indices used to switch the root object and the body and wheel children between the
	/// dynamic and kinematic collision sets; children already on WheelPlatformLayer are never
	/// changed by SetBodyLayer.
	/// </summary>
	public static readonly int DefaultLayer = 0;
	public static readonly int KinematicLayer = 10;
	public static readonly int WheelLayer = 13;
	public static readonly int WheelPlatformLayer = 15;
	/// <summary>
	/// Applied only to non-player engine sources in Awake, so the player's engine keeps its own
	/// priority.
	/// </summary>
	public static readonly int EngineSoundPriority = 196;

	public static readonly float DespawnLowerY = -10.0f;
	public static readonly float DespawnCameraDist = 150.0f;

	/// <summary>
	/// Turns mass times relative velocity into damage money; a 1500 kg body at 10 m/s gives 15000,
	/// which becomes 200 before the player and car multipliers.
	/// </summary>
	public static readonly float DamageFact = 1.0f / 75;
	/// <summary>
	/// Seconds the damage text stays up after the last counted hit, read by CrashUpdateLoop; player
	/// cars use the longer value.
	/// </summary>
	public static readonly float DamageShowTime = 3.0f;
	public static readonly float DamageShowTimePlayer = 5.0f;

	/// <summary>
	/// Bodies slower than this get zero camera interest in checkInterestValue; it is compared
	/// squared against sqrMagnitude.
	/// </summary>
	public static readonly float CameraFollowMinVelocity = 1.0f;
	/// <summary>
	/// Speed lost per second while braking in DoUpdate, after any excess over the initial speed has
	/// been eased away.
	/// </summary>
	public static readonly float BreakVelocity = 10.0f;

	public static readonly float FogStart = 100.0f;
	public static readonly float FogEnd = 250.0f;
	public static readonly float FogStartDisabled = 1000.0f;
	public static readonly float FogEndDisabled = FogStartDisabled + 100.0f;

	/// <summary>
	/// Peak height above which the next collision adds fall damage; only the part above the
	/// threshold counts.
	/// </summary>
	public static readonly float AltitudeDamageThreshold = 10.0f;
	public static readonly float AltitudeDamageFact = 10.0f;

	/// <summary>
	/// Turns an increase of the underwater fraction into a relative velocity for ApplySimpleDamage;
	/// going from 0.2 to 0.5 submerged gives 300.
	/// </summary>
	public static readonly float WaterDamageVelocityConstant = 1000.0f;

	/// <summary>
	/// Sparks and crash sounds need a relative speed above these values; the squared copies let
	/// OnCollisionEnter compare against sqrMagnitude without a square root.
	/// </summary>
	private static readonly float mSparksMinVelDifference = 3.0f;
	private static readonly float mSparksMinVelDifferenceSq = mSparksMinVelDifference * mSparksMinVelDifference;

	private static readonly float mSoundMinVelDifference = 1.0f;
	private static readonly float mSoundMinVelDifferenceSq = mSoundMinVelDifference * mSoundMinVelDifference;

	private static readonly float ksMaxDamageBasePerCrash = 10000000.0f;	// 10MB is clearly a bug and nocoder exploit - ignore
	/// <summary>
	/// A scaled hit only counts when it exceeds the larger of 50 and 1% of the damage total so far;
	/// after 20000 total, a hit must be over 200.
	/// </summary>
	private static readonly float ksMinDamage = 50.0f;
	private static readonly float ksMinRelDamageFact = 0.01f;

	/// <summary>
	/// Value pairs read by the spin code in DoUpdate: the even index is a height offset and the odd
	/// index is a pitch angle in degrees. The angles jump from positive to negative near 180, and
	/// the interpolation adds 360 across that jump.
	/// </summary>
	private static readonly float[] spinKeyframes = {
		0.0f, 0.0f,
		0.1191875f, 4.627065f, 0.2385665f, 9.209998f, 0.3578202f, 13.76972f,
		0.4768344f, 18.31664f, 0.5955043f, 22.86039f, 0.5975416f, 26.87816f,
		0.764148f, 30.17549f, 0.7671698f, 31.74267f, 0.9493791f, 35.432f,
		0.9554611f, 37.34692f, 1.156682f, 41.74133f, 1.167192f, 44.01277f,
		1.402658f, 49.18697f, 1.418638f, 51.74374f, 1.691355f, 58.311f,
		1.723736f, 62.26789f, 2.033865f, 71.09414f, 2.318244f, 79.1148f,
		2.60497f, 87.1276f, 2.892252f, 95.13255f, 3.17819f, 103.1296f,
		3.460801f, 111.1187f, 3.738072f, 119.0999f, 4.007987f, 127.0731f,
		4.26858f, 135.0382f, 4.517964f, 142.9953f, 4.754373f, 150.9443f,
		4.976192f, 158.8852f, 5.181994f, 166.818f, 5.370562f, 174.7427f,
		5.540912f, -177.3406f, 5.692313f, -169.4319f, 5.824301f, -161.531f,
		5.936685f, -153.638f, 6.029548f, -145.7527f, 6.103248f, -137.8751f,
		6.158411f, -130.0051f, 6.195914f, -122.1426f, 6.216868f, -114.2876f,
		6.222604f, -106.4401f, 6.214635f, -98.60017f, 6.19464f, -90.76769f,
		6.164423f, -82.94279f, 6.125883f, -75.12549f, 6.080982f, -67.31587f,
		6.031703f, -59.51403f, 5.980019f, -51.72004f, 5.927852f, -43.93395f,
		5.877047f, -36.15585f, 5.829333f, -28.38581f, 5.786293f, -20.62385f,
		5.749339f, -12.86999f, 5.719689f, 0.0f, };

	public CarInfo.BodyProperties bodyProperties { get { return carInfo.bodyProperties; } }

	[Inspector(group = "Car Settings")]
	public CarInfo carInfo;

	[HideInInspector]
	public CarMesh carMesh;

	private Autobahn mAutobahn;
	private AutobahnPart mAutobahnPart;
	/// <summary>
	/// Distance along the road; while crashed it only grows, to the farthest point any body has
	/// reached.
	/// </summary>
	private float mBahnPos;
	/// <summary>
	/// Set equal to mBahnPos whenever the position is assigned or advanced; UpdateCamera keeps the
	/// crash camera no further back than this.
	/// </summary>
	private float mScoredBahnPos;
	/// <summary>
	/// Both subjects are created lazily by the BahnPos and ScoredBahnPos getters, so position
	/// updates are pushed only once someone has asked for the stream.
	/// </summary>
	private BehaviorSubject<float> mBahnPosSubject;
	private BehaviorSubject<float> mScoredBahnPosSubject;
	/// <summary>
	/// Signed lane index; lane 0 gets special handling (part openness, centre height,
	/// static-obstacle crashes) and negative lanes can bypass the shield.
	/// </summary>
	private int mLane = 1;
    private bool mReversed;
    /// <summary>
    /// Net lane steps requested while a change is running; only its sign is used when the change
    /// ends, so two queued +1 requests become a single further step.
    /// </summary>
    private int mLaneChangeQueue;
	[HideInInspector] public ReactiveProperty<bool> HasCrashedRP = new ReactiveProperty<bool>(false);
	/// <summary>
	/// Limits the player crash count and the OnCarCrashedWithPlayer broadcast to one per spawn.
	/// </summary>
	private bool mHasCrashedWithPlayer;

	private Vector3 mVelocityDir = Vector3.forward;
	private Vector3 mVelocity = Vector3.zero;
	private bool mFirstFrame = true;
	
	private Vector3 mLastFramePos;
	/// <summary>
	/// Base model rotations for normal and reversed driving; DoUpdate multiplies the part's road
	/// rotation by one of them, and forwardVector always uses the normal one.
	/// </summary>
	[HideInInspector] public Quaternion modelRotation = Quaternion.Euler(0, 180, 0);
	[HideInInspector] public Quaternion modelRotationReversed = Quaternion.identity;

	private bool mBreaking;
	private bool mBlinking;
	private bool mDespawned;
	/// <summary>
	/// Makes sure each AI car reports CarCrashed at most once; it is cleared in OnDespawned, not
	/// OnSpawned.
	/// </summary>
	private bool mCrashCounted;
	private int mCrashSoundsPlayed;

	/// <summary>
	/// Highest y reached since the last landing while crashed; OnCollisionEnter turns it into fall
	/// damage and then resets it.
	/// </summary>
	private float mPeakAltitude = 0;

	private int mChangingLane = LaneChangeDirection.None;
	/// <summary>
	/// Lane change progress from 0 to 1; the lateral offset uses its square root and the yaw
	/// follows a ramp over its quarters.
	/// </summary>
	private float mChangingLanePos;
	/// <summary>
	/// mDamage is the current display window and is cleared when the text hides, mDamageTotal
	/// accumulates for the whole spawn, and mDamageTime is when the last counted hit landed.
	/// </summary>
	private float mDamage;
	private float mDamageTotal;
	private float mDamageTime;
	/// <summary>
	/// Damage per body, indexed like the Rigidbodies array, and read by checkInterestValue.
	/// </summary>
	private float[] mDamagePerBody;

	[Inspector(group = "Prefab Settings")]
	public WheelCollider wheelFrontLeft;
	public WheelCollider wheelFrontRight;
	public WheelCollider wheelBackLeft;
	public WheelCollider wheelBackRight;
	public Transform shadow;

	public Transform meshTransform;
	public WheelMeshController[] wheelMeshes;

	public GameObject indicatorFrontLeft;
	public GameObject indicatorFrontRight;
	public GameObject indicatorBackLeft;
	public GameObject indicatorBackRight;

	public GameObject breakLightBackLeft;
	public GameObject breakLightBackRight;

	public AudioSource engineAudioSource;

	private float mSpeed;
	private float mInitialSpeed;

	private Truck mTruck;
	private PlayerCar mPlayerCar;
	private Tank mTank;

    public string honkSoundID = "Honk";

	/// <summary>
	/// A shielded car ignores car contacts unless the other car is in a negative lane with
	/// left-lane shield disabling; mShieldStatic affects only static trigger hits in lane 0.
	/// </summary>
	private bool mShield;
	private bool mShieldStatic;
	private bool mShieldDisabledOnLeftLane;

	/// <summary>
	/// Keeps Crash from starting a second CrashUpdateLoop; clearing it in OnDespawned stops a
	/// running loop.
	/// </summary>
	private bool mCrashedUpdateRunning;
	/// <summary>
	/// Largest relative velocity passed to Crash before the crash took effect, or set directly by
	/// CheckCrashWithNextCar.
	/// </summary>
	private float mInitialCrashVel;
	/// <summary>
	/// Highest underwater fraction seen; only rises above it cause water damage.
	/// </summary>
	private float mMaxUnderwaterFact;
	
	/// <summary>
	/// The car's slot in its current lane list; mChangingEntry is the slot reserved in the target
	/// lane during an AI lane change, and it replaces LaneEntry when the change completes.
	/// </summary>
	public Lane.CarEntry LaneEntry;
	private Lane.CarEntry mChangingEntry;
	
	private Transform mTransform;
	private Rigidbody mRigidbody;
	private MaterialChanger mMaterialChanger;
	
	public GameObject body;
	public GameObject wheels;
	
	/// <summary>
	/// Shared empty result for cars that have neither their own rigidbody nor a truck.
	/// </summary>
	private static readonly Rigidbody[] ksNoBodies = new Rigidbody[0];
	
	/// <summary>
	/// Cache built on the first Rigidbodies call; once it is non-null it is returned as is.
	/// </summary>
	private Rigidbody[] mBodies;
	
	public DamageIndicator text;

	[HideInInspector]
	public bool spinning;

	private bool spinningStarted = false;
	private float spinningPos;

	/// <summary>
	/// Smoothed camera interest score written into the crash camera controller when this car is its
	/// target.
	/// </summary>
	private float interestVal;
	private bool mWaterCamInterest;
	
	private bool mWasUnderwater;
	private float mTimeHitWater;
	
	public float carDamageFact { get { return carInfo.carDamageFact; } }
	public float maxEngineVolume { get { return carInfo.maxEngineVolume; } }
	
	/// <summary>
	/// Resolves a rigidbody to its car, either directly or through a CarBodyDelegate on separate
	/// body parts; returns null when neither is found.
	/// </summary>
	public static Car GetCar(Rigidbody b)
	{
		if (b == null)
			return null;
		
		Car car = b.GetComponent<Car>();
			
		if (car == null)
		{
			CarBodyDelegate cbd = b.GetComponent<CarBodyDelegate>();
			if (cbd != null)
				car = cbd.Delegate;
		}
		
		return car;
	}
	
	/// <summary>
	/// A BehaviorSubject replays the latest position to new subscribers; it starts from the
	/// position at the moment the property is first read.
	/// </summary>
	public IObservable<float> BahnPos
	{
		get
		{
			if (mBahnPosSubject == null)
				mBahnPosSubject = new BehaviorSubject<float>(mBahnPos);
			return mBahnPosSubject;
		}
	}

	public IObservable<float> ScoredBahnPos
	{
		get
		{
			if (mScoredBahnPosSubject == null)
				mScoredBahnPosSubject = new BehaviorSubject<float>(mScoredBahnPos);
			return mScoredBahnPosSubject;
		}
	}

	public bool HasShield { get { return mShield; } }
	
	public int ChangingLane { get { return mChangingLane; } }
	// ChangingLane is the lane step under way (-1 or +1), None (0) when the car keeps its lane.
	public static class LaneChangeDirection { public const int None = 0; }
	
	public Vector3 VelocityDirection { get { return mVelocityDir; } }
	
	public string crashAudioId { get { return carInfo.crashAudioId; } }
	public string carType { get { return carInfo.carType; } }
	/// <summary>
	/// Falls back to carType when no distinct actual type is configured, so crash reports always
	/// carry a type.
	/// </summary>
	public string actualCarType { get { return string.IsNullOrEmpty(carInfo.actualCarType) ? carInfo.carType : carInfo.actualCarType; } }
	public float carSpawnFact { get { return carInfo.carSpawnFact; } }

	public PlayerCar playerCar { get { return mPlayerCar; } }

	public Vector3 forwardVector { get { return modelRotation * Vector3.forward; } }

	/// <summary>
	/// Uses physics velocity once the rigidbody is dynamic, otherwise the velocity DoUpdate
	/// computed from the road movement.
	/// </summary>
	public Vector3 ActualVelocity
	{
		get
		{
			if (mRigidbody != null && !mRigidbody.isKinematic)
				return mRigidbody.velocity;
			else
				return mVelocity;
		}
	}

	public float length { get { return carInfo.length; } }

	/// <summary>
	/// The order is tractor, trailer, hanger, skipping missing parts, and mDamagePerBody uses the
	/// same indices; a truck with only tractor and trailer yields two entries.
	/// </summary>
	public Rigidbody[] Rigidbodies
	{
		get
		{
			if (mBodies != null)
				return mBodies;
			
			if (mTruck == null && mRigidbody != null)
			{
				if (mBodies == null || mBodies.Length != 1)
					mBodies = new Rigidbody[1];
				mBodies[0] = mRigidbody;
				return mBodies;
			}
			
			if (mTruck != null)
			{
				int count = (mTruck.tractor != null ? 1 : 0) + (mTruck.trailer != null ? 1 : 0) + (mTruck.hanger != null ? 1 : 0);
				
				if (mBodies == null || mBodies.Length != count)
					mBodies = new Rigidbody[count];
				
				int i = 0;
				if (mTruck.tractor != null)
					mBodies[i++] = mTruck.tractor;
				if (mTruck.trailer != null)
					mBodies[i++] = mTruck.trailer;
				if (mTruck.hanger != null)
					mBodies[i++] = mTruck.hanger;
				
				return mBodies;
			}
			
			return ksNoBodies;
		}
	}
	
	public float speed
	{
		get
		{
			return mSpeed;
		}
		
		set
		{
			mSpeed = value;
		}
	}
	
	public float initialSpeed { get { return mInitialSpeed; } }

	/// <summary>
	/// Also true in the road's tutorial mode; this limits lanes to |lane| &lt; 4 and gives the
	/// player car its shield.
	/// </summary>
	public bool tankMode { get { return mTank != null || (mAutobahn != null && mAutobahn.tutorialMode); } }

	public bool classicTankMode { get { return mTank != null || (mAutobahn != null && mAutobahn.tutorialMode); } }

	/// <summary>
	/// Converts the player's gain per minute into per second; 120 per minute gives 2, and
	/// non-player cars always report 0.
	/// </summary>
	public float acceleration
	{
		get
		{
			if (mPlayerCar == null)
				return 0;
			return mPlayerCar.speedGainPerMinute / 60.0f;
		}
	}

	public Lane.CarEntry ChangingEntry { get { return mChangingEntry; } }

	/// <summary>
	/// Walks up from the given transform and returns the nearest Car, including one on the
	/// transform itself.
	/// </summary>
	public static Car FindCarInParents(Transform t)
	{
		for (; t != null; t = t.parent)
		{
			Car car = t.GetComponent<Car>();
			if (car != null)
				return car;
		}
		return null;
	}

	public Autobahn Autobahn { get { return mAutobahn; } }

	public AutobahnPart AutobahnPart { get { return mAutobahnPart; } }

	/// <summary>
	/// Assigning resets the scored position too and notifies both subjects, unlike the crashed
	/// tracking in DoUpdate, which moves only mBahnPos.
	/// </summary>
	public float BahnPosition
	{
		get
		{
			return mBahnPos;
		}
		set
		{
			mBahnPos = value;
			mScoredBahnPos = value;
			if (mBahnPosSubject != null)
				mBahnPosSubject.OnNext(mBahnPos);
			if (mScoredBahnPosSubject != null)
				mScoredBahnPosSubject.OnNext(mScoredBahnPos);
		}
	}

	/// <summary>
	/// Signed speed along the road axis; reversed cars move toward lower positions.
	/// </summary>
	public float BahnSpeed { get { return !mReversed ? speed : -speed; } }

	public float ScoredBahnPosition { get { return mScoredBahnPos; } }

	public float InitialCrashVel
	{
		get { return mInitialCrashVel; }
		set { mInitialCrashVel = value; }
	}

	public Vector3 LastFramePos { get { return mLastFramePos; } }

	public Vector3 Velocity { get { return mVelocity; } }

	public bool Reversed
	{
		get { return mReversed; }
		set { mReversed = value; }
	}

	public bool HasCrashed { get { return HasCrashedRP.Value; } }

	private static void SetActive(GameObject obj, bool active)
	{
		if (obj != null)
			obj.SetActive(active);
	}

	/// <summary>
	/// SpawnRigidbody runs first so a rigidbody added from bodyProperties is also configured here.
	/// Only the player car stays dynamic, and gravity is off because DoUpdate places the car on the
	/// road each frame until Crash enables gravity.
	/// </summary>
	void Awake()
	{
		mSpeed = carInfo.speed;
		mTransform = transform;
		mRigidbody = GetComponent<Rigidbody>();
		mTruck = GetComponent<Truck>();
		mPlayerCar = GetComponent<PlayerCar>();
		mTank = GetComponent<Tank>();
		mMaterialChanger = GetComponentInChildren<MaterialChanger>();

		// Dynamic mode makes audio sources take their velocity from the normal frame update
		// instead of the physics step.
		var thisAudioSource = GetComponent<AudioSource>();
		if (thisAudioSource != null)
		{
			thisAudioSource.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		}
		AudioSource[] audioSources = GetComponentsInChildren<AudioSource>();
		foreach(AudioSource audioSource in audioSources)
		{
			audioSource.velocityUpdateMode = AudioVelocityUpdateMode.Dynamic;
		}

		SpawnRigidbody();
		
		if (mRigidbody != null)
		{
			mRigidbody.isKinematic = mPlayerCar == null;
			mRigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
			mRigidbody.useGravity = false;
			gameObject.layer = !mRigidbody.isKinematic ? DefaultLayer : KinematicLayer;
		}

		// AI meshes get an InterpolatedTransform so their rendering can be smoothed once DoUpdate
		// detaches them under the road's mesh parent.
		if (meshTransform != null && meshTransform.GetComponent<InterpolatedTransform>() == null && mPlayerCar == null)
			meshTransform.gameObject.AddComponent<InterpolatedTransform>();
		
		mShield = mPlayerCar != null && tankMode;
		
		SetActive(indicatorFrontLeft, false);
		SetActive(indicatorFrontRight, false);
		SetActive(indicatorBackLeft, false);
		SetActive(indicatorBackRight, false);
		SetActive(breakLightBackLeft, false);
		SetActive(breakLightBackRight, false);

		if (mPlayerCar == null && engineAudioSource != null)
			engineAudioSource.priority = EngineSoundPriority;
	}
	
	/// <summary>
	/// Only direct children of the body object are changed; deeper children keep their layers.
	/// </summary>
	void SetBodyLayer(int l)
	{
		if (body == null)
			return;
		
		Transform trans = body.transform;
		int count = trans.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform child = trans.GetChild(i);
			GameObject obj = child.gameObject;
			if (obj.layer != WheelPlatformLayer)
				obj.layer = l;
		}
	}
	
	/// <summary>
	/// Changes only direct children of the wheels object.
	/// </summary>
	void SetWheelLayer(int l)
	{
		if (wheels == null)
			return;
		
		Transform trans = wheels.transform;
		int count = trans.childCount;
		for (int i = 0; i < count; i++)
		{
			Transform child = trans.GetChild(i);
			child.gameObject.layer = l;
		}
	}
	
	/// <summary>
	/// AI cars keep their physical body and wheels hidden until Crash activates them; the player
	/// car keeps them active on the kinematic layer while driving.
	/// </summary>
	public void StartBodyAndWheels()
	{
		if (wheels != null)
		{
			if (mPlayerCar == null)
				wheels.SetActive(false);
			else
			{
				wheels.SetActive(true);
				SetWheelLayer(KinematicLayer);
			}
		}
		
		if (body != null)
		{
			if (mPlayerCar == null)
				body.SetActive(false);
			else
			{
				body.SetActive(true);
				SetBodyLayer(KinematicLayer);
			}
		}
	}

	/// <summary>
	/// Skips the body setup when InitWithCrash already crashed the car before Start ran. The wheel
	/// mesh fallback requires meshTransform to be set.
	/// </summary>
	void Start()
	{
		if (!HasCrashedRP.Value)
			StartBodyAndWheels();
		
		if (wheelMeshes == null || wheelMeshes.Length == 0)
			wheelMeshes = meshTransform.GetComponentsInChildren<WheelMeshController>();
		EnableWheelMeshControllers(false);
	}
	
	/// <summary>
	/// Velocity and last position are stored before Crash so that SpawnRigidbody and SetVelOneFrame
	/// hand this velocity to the physics body.
	/// </summary>
	public void InitWithCrash(Autobahn autobahn, Vector3 velocity, float relVel = 0)
	{
		mAutobahn = autobahn;
		mVelocity = velocity;
		mLastFramePos = transform.position;
		Crash(relVel);
	}
	

	/// <summary>
	/// The total is kept when only the display window ends; per-body values are always zeroed.
	/// </summary>
	private void ClearDamage(bool clearTotal)
	{
		mDamage = 0;
		if (clearTotal)
			mDamageTotal = 0;
		if (mDamagePerBody != null)
		{
			for (int i = 0; i < mDamagePerBody.Length; i++)
				mDamagePerBody[i] = 0.0f;
		}
	}

	/// <summary>
	/// Pool callback that resets per-spawn state. Assigning BahnPosition sends 0 to any existing
	/// subscribers, and the rigidbody is forced kinematic so DoUpdate can place the car.
	/// </summary>
	void OnSpawned()
	{
		mAutobahn = null;
		mAutobahnPart = null;
		HasCrashedRP.Value = false;
		mHasCrashedWithPlayer = false;
		mFirstFrame = true;
		mBreaking = false;
		mBlinking = false;
		mDespawned = false;
		mWaterCamInterest = false;
		mWasUnderwater = false;
		mCrashSoundsPlayed = 0;
		mLane = 1;
		
		BahnPosition = 0.0f;
		mLaneChangeQueue = 0;
		
		mChangingLane = LaneChangeDirection.None;
		mChangingLanePos = 0.0f;
		
		ClearDamage(true);

		mMaxUnderwaterFact = 0;
		mDamageTime = 0;
		mInitialCrashVel = 0;
		
		mVelocity = Vector3.zero;
		mVelocityDir = Vector3.forward;
		
		if (mMaterialChanger != null)
		{
			mMaterialChanger.RandomizeMaterial();
		}
		MaterialLayers matLayers = GetComponent<MaterialLayers>();
		if (matLayers != null)
		{
			matLayers.RandomizeMaterial();
		}

		if (mRigidbody != null)
		{
			mRigidbody.isKinematic = true;
		}
		gameObject.layer = mRigidbody != null && mRigidbody.isKinematic ? KinematicLayer : DefaultLayer;
		
		EnableWheelMeshControllers(false);

		StartBodyAndWheels();
		
		if (text != null)
			text.gameObject.SetActive(false);
		if (shadow != null) shadow.gameObject.SetActive(true);
		
		SetActive(indicatorFrontLeft, false);
		SetActive(indicatorFrontRight, false);
		SetActive(indicatorBackLeft, false);
		SetActive(indicatorBackRight, false);
		SetActive(breakLightBackLeft, false);
		SetActive(breakLightBackRight, false);
	}

	/// <summary>
	/// Linear crossfade from the player's start sound to the engine; with time 2, at 0.5 s the
	/// engine is at 25% of max and the start sound at 75% of its original volume. If time is 0 or
	/// less, the loop is skipped and the final volumes apply at once.
	/// </summary>
	IEnumerator DoStartEngineSoundOverTime(float time)
	{
		AudioSource startAudio = null;
		if (GetComponent<PlayerCar>() != null)
		{
			startAudio = GetComponent<PlayerCar>().engineStartAudioSource;
		}
		float startAudioVolume = startAudio != null ? startAudio.volume : 0;

		float cur = 0;
		while (cur < time)
		{
			engineAudioSource.volume = cur / time * maxEngineVolume;
			if(startAudio != null) startAudio.volume = (1.0f - cur / time) * startAudioVolume;
			cur += Time.deltaTime;
			yield return null;
		}
		engineAudioSource.volume = maxEngineVolume;
		if (startAudio != null)
		{
			startAudio.volume = 0;
			startAudio.Stop();
		}
	}
	
	/// <summary>
	/// Starts the engine silent, so the coroutine can fade it in.
	/// </summary>
	public void StartEngineSoundOverTime(float time)
	{
		if (engineAudioSource == null)
			return;
		engineAudioSource.volume = 0;
		engineAudioSource.Play();
		StartCoroutine(DoStartEngineSoundOverTime(time));
	}

	public void ShutEngineSound()
	{
		if (engineAudioSource != null)
			engineAudioSource.Stop();
	}

	/// <summary>
	/// Resets lane change state before placing the car; OnCarInited is sent only after every field
	/// is set, so receivers see the final values.
	/// </summary>
	public void Init(Autobahn bahn, AutobahnPart part, float bahnPos, int lane, float speed, bool reversed)
	{
		mAutobahn = bahn;
		mAutobahnPart = part;
		mChangingLane = LaneChangeDirection.None;
		mChangingLanePos = 0;
		mLaneChangeQueue = 0;
		
		BahnPosition = bahnPos;
		Lane = lane;
		this.speed = speed;
		mInitialSpeed = speed;
		mReversed = reversed;
		
		gameObject.SendMessage("OnCarInited", SendMessageOptions.DontRequireReceiver);
	}
	
	/// <summary>
	/// A zero step is ignored. When idle, the step starts at once; in tank mode, entering lane 0 is
	/// refused while the part is not open. AI cars reserve an entry in the target lane up front.
	/// During a running change the step is added to the queue.
	/// </summary>
	public void ChangeLane(int rel)
	{
		if (rel == 0)
			return;

		if (mChangingLane == LaneChangeDirection.None)
		{
			if (tankMode && mAutobahnPart != null && mLane + rel == 0 && !mAutobahnPart.isOpen)
			{
				return;
			}
			
			mChangingLane = rel;
			mChangingLanePos = 0;
			if (mPlayerCar == null)
			{
				Lane l = mAutobahn.GetLane(mLane + rel);
				if (l != null)
					mChangingEntry = l.InsertCarEntry(this);
				else
					mChangingEntry = null;
			}
		}
		else
		{
			mLaneChangeQueue += rel;
		}
	}

	/// <summary>
	/// The mass comes from the sum of the truck parts first, then the own rigidbody, then the
	/// configured body mass, and otherwise 0, which makes contact damage zero.
	/// </summary>
	public float GetBodyMass()
	{
		if (mTruck != null)
		{
			float mass = 0;
			if (mTruck.tractor != null)
				mass += mTruck.tractor.mass;
			if (mTruck.trailer != null)
				mass += mTruck.trailer.mass;
			if (mTruck.hanger != null)
				mass += mTruck.hanger.mass;
			return mass;
		}
		else if (mRigidbody != null)
		{
			return mRigidbody.mass;
		}
		else if (bodyProperties != null)
		{
			return bodyProperties.mass;
		}
		return 0;
	}

	/// <summary>
	/// Plays nothing below the water level, and the counter only grows when a sound plays. A
	/// per-car sound id wins; otherwise the player car's first crash uses the global player sound
	/// and later ones use the force-based global sound.
	/// </summary>
	void PlayCrashSound(Vector3 position, float force)
	{
		if (position.y > WaterController.waterLevel)
		{
			if (!string.IsNullOrEmpty(crashAudioId))
				AudioController.Play(crashAudioId, position);
			else
			{
				CarGlobals globals = CarGlobals.Active;
				if (mPlayerCar != null && mCrashSoundsPlayed == 0 && !string.IsNullOrEmpty(globals.playerCrashSound))
					AudioController.Play(globals.playerCrashSound, position);
				else
					globals.PlayCrashSound(position, force);
			}
			mCrashSoundsPlayed++;
		}
	}

	public void OnCollisionEnter(Collision collision)
	{
		GameObject obj = collision.gameObject;
		
		// Decor and collectables never cause damage, crashes or sounds.
		if (obj.CompareTag(Tags.Decor) || obj.CompareTag(Tags.Collectable))
			return;
		
		// Before a crash, road and terrain contacts are normal driving; after it they count as
		// impacts.
		if (!HasCrashedRP.Value && (obj.CompareTag(Tags.GroundRoad) || obj.CompareTag(Tags.Terrain)))
			return;

		// Counted only for the active player car, and only once per spawn.
		if (!mHasCrashedWithPlayer && obj.CompareTag(Tags.Player) && collision.rigidbody != null)
		{
			PlayerCar player = collision.rigidbody.GetComponent<PlayerCar>();
			if (player == PlayerCar.active)
			{
				player.crashesWithPlayer++;
				mHasCrashedWithPlayer = true;
				player.BroadcastMessage("OnCarCrashedWithPlayer", this, SendMessageOptions.DontRequireReceiver);
			}
		}
			
		// Before the game starts, contacts still count as player crashes above but cause no damage
		// or crash.
		if (!GameSceneManager.GameStarted)
			return;
		
		bool soundPlayed = false;
		
		float dmg = 0;

		float bodyMass = GetBodyMass();
		
		ContactPoint[] contacts = collision.contacts;
		int contactCount = contacts.Length;
		
		Rigidbody bodyWithDamage = null;
		// Stays true only when every contact, wheels included, has positive separation; car-to-car
		// contact then plays a sound without crashing.
		bool allContactsSeparating = true;
		for (int i = 0; i < contactCount; i++)
		{
			ContactPoint contact = contacts[i];
			if (contact.separation <= 0)
				allContactsSeparating = false;
			
			// Wheel contacts are not impacts.
			if (contact.thisCollider is WheelCollider || contact.otherCollider is WheelCollider)
				continue;
			
			// Contacts with rigidbodies parented directly under this car, such as its own truck
			// parts, add no damage.
			if (contact.otherCollider.attachedRigidbody == null || contact.otherCollider.attachedRigidbody.transform.parent != mTransform)
			{
				// The normal component of the relative velocity is used; for a glancing hit on
				// another rigidbody where it is below 1, the full relative speed is used instead.
				float relVel = Vector3.Dot(contact.normal, collision.relativeVelocity);
				if (relVel < 1.0f && contact.otherCollider.attachedRigidbody != null)
					relVel = collision.relativeVelocity.magnitude;
				
				dmg += Mathf.Abs(relVel * bodyMass);
				// If several contacts qualify, the damage is booked to the body of the last one.
				if (contact.thisCollider.attachedRigidbody != null)
					bodyWithDamage = contact.thisCollider.attachedRigidbody;
			}
		}
		
		if (mPeakAltitude > AltitudeDamageThreshold)
		{
			// The impact speed comes from free fall over the height above the threshold; peaking
			// at 30 gives 20, and with g = -9.81 that is v² = 392.4, which is then multiplied by
			// the mass.
			float dAlt = mPeakAltitude - AltitudeDamageThreshold;
			float vel = Mathf.Sqrt(Mathf.Abs(2.0f * Physics.gravity.y * dAlt));
			
			// Needs to be squared vel, check with ServerAutobahn.cs
			dmg += vel * vel * bodyMass;
			mPeakAltitude = 0;
		}
		
		// Sparks and sound come only from the first non-wheel contact of an already crashed car,
		// because of the break below.
		if (HasCrashedRP.Value && Autobahn.Instance != null)
		{
			ParticleEmitter sparks = CarGlobals.Active.sparks;

			for (int i = 0; i < contactCount; i++)
			{
				ContactPoint contact = contacts[i];
				
				if (contact.thisCollider.GetComponent<WheelCollider>() == null)
				{					
					if (sparks != null)
					{
						if (collision.relativeVelocity.sqrMagnitude > mSparksMinVelDifferenceSq)
						{
							ParticleEmitter particle = Autobahn.Instance.ParticlesPool.Spawn(sparks, contact.point, Quaternion.identity);
							
							if (particle != null && contact.thisCollider.attachedRigidbody != null)
								particle.worldVelocity = contact.thisCollider.attachedRigidbody.GetPointVelocity(contact.point);
						}
					}
					if (collision.relativeVelocity.sqrMagnitude > mSoundMinVelDifferenceSq)
					{
						PlayCrashSound(contact.point, collision.relativeVelocity.sqrMagnitude);
						soundPlayed = true;
					}
					break;
				}
			}
		}
		
		Truck otherTruck = null;
		if (obj.transform.parent != null)
			otherTruck = obj.transform.parent.GetComponent<Truck>();
		
		// Hitting part of another truck switches that truck to full physics.
		if (otherTruck != null)
			otherTruck.SpawnPhysics();
		
		if (mAutobahnPart != null && obj != null && (obj.GetComponent<Car>() != null || (obj.transform.parent != null && obj.transform.parent.GetComponent<Car>() != null)))
		{
			Car otherCar = obj.GetComponent<Car>();
			if (otherCar == null && obj.transform.parent != null)
				otherCar = obj.transform.parent.GetComponent<Car>();
			// The shield blocks car contacts unless the other car is in a negative lane and
			// left-lane disabling is set.
			if (!mShield || (otherCar != null && otherCar.Lane < 0 && mShieldDisabledOnLeftLane))
			{
				if (mPlayerCar != null)
				{
					// Random front wheel angles between -20 and 19 degrees on the player car give
					// the hit a visible wobble.
					if (wheelFrontLeft != null) wheelFrontLeft.steerAngle = UnityEngine.Random.Range(-20, 20);
					if (wheelFrontRight != null) wheelFrontRight.steerAngle = UnityEngine.Random.Range(-20, 20);
				}
				PlayCrashSound(mTransform.position, collision.relativeVelocity.sqrMagnitude);
				if (!allContactsSeparating)
					Crash(collision.relativeVelocity.magnitude);
			}
		}
		
		// Any contact that reached this point crashes an unshielded car, without counting it as a
		// crash toward the player.
		if (!mShield)
			Crash(collision.relativeVelocity.magnitude, false);
		
		// Runs after Crash because ApplyDamageForBody ignores damage until HasCrashedRP is true.
		ApplyDamageForBody(dmg, bodyWithDamage);
	}

	/// <summary>
	/// Damage is dropped when there is no active player or the raw value is absurd. It is scaled,
	/// then counted only after a crash and above the threshold; it then extends the text window, is
	/// booked per body when the body is one of Rigidbodies, is reported to the crash camera, and is
	/// added to the player's total.
	/// </summary>
	public void ApplyDamageForBody(float damage, Rigidbody body)
	{
		if (PlayerCar.active == null)
			return;

		if (damage > ksMaxDamageBasePerCrash) // Someone tried to apply huge damage manually, just ignore it
			return;
		
		// 15000 raw with both multipliers at 1 becomes 200.
		damage *= DamageFact * PlayerCar.active.DamageMultiplicator * carDamageFact;
		if (HasCrashedRP.Value && damage > Mathf.Max(ksMinDamage, ksMinRelDamageFact * mDamageTotal))
		{
			mDamage += damage;
			mDamageTotal += damage;
			mDamageTime = Time.time;
			
			Rigidbody[] bodies = Rigidbodies;

			if (body != null && bodies != null)
			{
				int index = -1;
				for (int i = 0; i < bodies.Length; i++)
				{
					if (bodies[i] == body)
					{
						index = i;
						break;
					}
				}
				
				if (index != -1)
				{
					// The per-body array is reallocated whenever the body count changes, which
					// discards earlier per-body values.
					if (mDamagePerBody == null || mDamagePerBody.Length != mBodies.Length)
						mDamagePerBody = new float[mBodies.Length];
					
					mDamagePerBody[index] += damage;
				}
			}
			
			CrashCamController controller = CrashCamController.Instance;
			if (controller != null && body != null)
				controller.recordDamage(damage, body.position);

			PlayerCar.active.damageCaused.Value += damage;
		}
	}

	private void ApplyDamage(float damage)
	{
		ApplyDamageForBody(damage, null);
	}
	
	/// <summary>
	/// Explosions damage only cars that have already crashed.
	/// </summary>
	public void ApplyExplosionDamage(float damage, Rigidbody body)
	{
		if (!HasCrashedRP.Value)
			return;
		
		ApplyDamageForBody(damage, body);
	}

	/// <summary>
	/// AI cars whose crash was not counted for the player take no damage; player cars always do.
	/// For example, 5 m/s on a 1200 kg car gives 6000 raw.
	/// </summary>
	public void ApplySimpleDamage(float relVelocity, Rigidbody body)
	{
		if (!mCrashCounted && mPlayerCar == null)
			return;
		
		float bodyMass = GetBodyMass();
		float damage = relVelocity * bodyMass;
		ApplyDamageForBody(damage, body);
	}

	/// <summary>
	/// Trigger hits matter only for intact cars once the game has started.
	/// </summary>
	public void OnTriggerEnter(Collider other)
	{
		if (!GameSceneManager.GameStarted)
			return;
		
		if (HasCrashedRP.Value)
			return;
		
		if (other.gameObject.CompareTag(Tags.Decor) ||
			other.gameObject.CompareTag(Tags.Collectable) ||
			other.gameObject.CompareTag(Tags.Sensor))
			return;

		if (other.gameObject.CompareTag(Tags.GroundRoad) || other.gameObject.CompareTag(Tags.Terrain))
			return;
		
		// A truck's trigger proxy switches that truck to full physics.
		if (other.GetComponent<TruckTriggerDelegate>() != null)
			other.GetComponent<TruckTriggerDelegate>().Delegate.SpawnPhysics();
		
		Car oCar = null;
		if (other.attachedRigidbody != null)
			oCar = other.attachedRigidbody.GetComponent<Car>();
		
		// A collider tagged as car without a Car on its rigidbody is resolved by walking up its
		// parents.
		if (oCar == null && other.tag == Tags.Car)
		{
			for (Transform t = other.transform; t != null && oCar == null; t = t.parent)
				oCar = t.GetComponent<Car>();
		}
		
		float relVel;
		// An unshielded other car is crashed and damaged with the difference of the two
		// velocities; otherwise this car's own speed is used.
		if (oCar != null && (!oCar.mShield || (oCar.Lane < 0 && oCar.mShieldDisabledOnLeftLane)))
		{
			Vector3 d = oCar.ActualVelocity - ActualVelocity;
			relVel = d.magnitude;
			oCar.Crash(relVel);
			oCar.ApplySimpleDamage(relVel, other.attachedRigidbody);
		}
		else
		{
			relVel = ActualVelocity.magnitude;
		}
		
		if (HasCrashedRP.Value)
			return;
		
		// This car crashes when unshielded, when in a negative lane with left-lane disabling, or
		// when it hits a static obstacle in lane 0 without a static shield.
		if (!mShield
			|| (mLane < 0 && mShieldDisabledOnLeftLane)
			|| (oCar == null && other.GetComponent<Rigidbody>() == null && !mShieldStatic && mLane == 0))
		{
			Crash(relVel, false);
			ApplySimpleDamage(relVel, mRigidbody);
		}
	}
	
	/// <summary>
	/// Non-truck cars without a rigidbody get one built from bodyProperties, carrying the current
	/// scripted velocity. A spinning car also gets a backward tumble around its local X axis.
	/// </summary>
	private void SpawnRigidbody()
	{
		if (mRigidbody == null && bodyProperties != null && mTruck == null)
		{
			mRigidbody = gameObject.AddComponent<Rigidbody>();
			mRigidbody.mass = bodyProperties.mass;
			mRigidbody.drag = bodyProperties.drag;
			mRigidbody.angularDrag = bodyProperties.angularDrag;
			mRigidbody.velocity = mVelocity;
			mRigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
		}
		
		if (mRigidbody != null && carInfo.overwriteCenterOfMass)
			mRigidbody.centerOfMass = carInfo.centerOfMass;
		
		if (spinning)
		{
			Vector3 angularVelocity = mTransform.TransformDirection(new Vector3(1.0f, 0, 0)) * -2.5f;
			mRigidbody.angularVelocity = angularVelocity;

			if (mAutobahnPart != null && mAutobahnPart.isBridge && mLane == 0)
			{
				// Upward kick of cos(spinningPos/360·π)·30: 30 at the start of the spin, about
				// 21.2 at 90 degrees and 0 at 180.
				float flyFact = Mathf.Cos(spinningPos / 360.0f * Mathf.PI) * 30;
				mRigidbody.AddForce(new Vector3(0, flyFact, 0), ForceMode.VelocityChange);
			}
		}
	}

	/// <summary>
	/// Counts the crash toward the player by default.
	/// </summary>
	public void Crash(float relVelocity)
	{
		Crash(relVelocity, true);
	}

	public void Crash(float relVelocity, bool countCrash)
	{
		// The count runs even for an already crashed car, but only for AI cars not yet counted,
		// and either when asked or when the player has crashed and this car has not.
		if (!mCrashCounted && PlayerCar.active != null && (countCrash || PlayerCar.active.car.HasCrashed && !HasCrashedRP.Value))
		{
			if (mPlayerCar == null)
			{
				mCrashCounted = true;
				PlayerCar.active.CarCrashed(carType, actualCarType);
			}
		}
		
		// Everything below runs once per crash.
		if (HasCrashedRP.Value)
			return;

		if (relVelocity > mInitialCrashVel)
			mInitialCrashVel = relVelocity;

		if (mPlayerCar != null)
		{
			mPlayerCar.UpdateStats();
		}

		if (mTruck != null)
			mTruck.SpawnPhysics();
		
		if (shadow != null)
			shadow.gameObject.SetActive(false);
		
		// Both lane slots are released; if the player already crashed, the lane is also told about
		// the crash first.
		if (LaneEntry != null)
		{
			if (PlayerCar.active!=null && PlayerCar.active.car.HasCrashed)
				LaneEntry.Lane.Crash();
			LaneEntry.Lane.RemoveCarEntry(LaneEntry);
			LaneEntry = null;
		}

		if (mChangingEntry != null)
		{
			if (PlayerCar.active != null && PlayerCar.active.car.HasCrashed)
				mChangingEntry.Lane.Crash();
			mChangingEntry.Lane.RemoveCarEntry(mChangingEntry);
			mChangingEntry = null;
		}
		
		SpawnRigidbody();
		if (mRigidbody != null)
		{
			// Switching from kinematic to dynamic; the scripted velocity is applied to the body
			// one frame later by SetVelOneFrame.
			if (mRigidbody.isKinematic)
			{
				mRigidbody.isKinematic = false;
				StartCoroutine(SetVelOneFrame());
			}
			gameObject.layer = DefaultLayer;
			mRigidbody.interpolation = RigidbodyInterpolation.Extrapolate;
			mRigidbody.useGravity = true;
		}
		
		if (mTruck == null && meshTransform != null)
		{
			// The detached mesh returns under the car root so it follows the physics body
			// directly, and its interpolation stops.
			meshTransform.parent = mTransform;
			meshTransform.localPosition = Vector3.zero;
			meshTransform.localRotation = Quaternion.identity;
			InterpolatedTransform it = meshTransform.GetComponent<InterpolatedTransform>();
			if (it != null)
				it.StopInterpolating();
			else if (mPlayerCar != null)
				mPlayerCar.StopInterpolating();
		}
		
		// Body and wheels go on for every car; only the player car's children change layers, since
		// AI children were never moved to the kinematic layer.
		if (wheels != null)
		{
			wheels.SetActive(true);
			if (mPlayerCar != null)
				SetWheelLayer(WheelLayer);
		}
		if (body != null)
		{
			body.SetActive(true);
			if (mPlayerCar != null)
				SetBodyLayer(DefaultLayer);
		}
		
		// Set before OnCrashed is broadcast, so receivers already see the car as crashed.
		HasCrashedRP.Value = true;

		ShutEngineSound();
		
		gameObject.BroadcastMessage("OnCrashed", this, SendMessageOptions.DontRequireReceiver);
		
		speed = 0;
		
		if (!mCrashedUpdateRunning)
		{
			mCrashedUpdateRunning = true;
			StartCoroutine(CrashUpdateLoop());
		}
		
		EnableWheelMeshControllers(true);
	}
	
	/// <summary>
	/// Wheel mesh controllers run only while the car is crashed; while driving, DoUpdate turns the
	/// wheels from the road position.
	/// </summary>
	private void EnableWheelMeshControllers(bool enabled)
	{
		if (wheelMeshes == null)
		{
			return;
		}
		for (int i = 0; i < wheelMeshes.Length; i++)
		{
			if (wheelMeshes[i] != null)
			{
				wheelMeshes[i].enabled = enabled;
			}
		}
	}
	
	/// <summary>
	/// Waits one frame after the switch to dynamic, then restores the last scripted velocity on the
	/// body.
	/// </summary>
	private IEnumerator SetVelOneFrame()
	{
		yield return null;
		if (mRigidbody != null)
			mRigidbody.velocity = mVelocity;
	}
	
	/// <summary>
	/// Tanks decide for themselves whether an explosion crashes them; other cars always crash with
	/// zero relative velocity.
	/// </summary>
	public bool CrashByExplosion(float expDamage)
	{
		if (mTank != null)
			return mTank.CrashByExplosion(expDamage);
		
		Crash(0);
		return true;
	}

	/// <summary>
	/// Toggles all four indicators every third of a second, but only if both rear indicators exist.
	/// The loop ends when the object becomes inactive or blinking is cleared, leaving the lights
	/// off.
	/// </summary>
	private IEnumerator Blink()
	{
		if (indicatorBackLeft != null && indicatorBackRight != null)
		{
			bool active = true;
			do
			{
				SetActive(indicatorFrontLeft, active);
				SetActive(indicatorFrontRight, active);
				SetActive(indicatorBackLeft, active);
				SetActive(indicatorBackRight, active);
				
				yield return new WaitForSeconds(0.33333334f);
				active = !active;
			} while (gameObject.activeInHierarchy && mBlinking);
			
			active = false;
			
			SetActive(indicatorFrontLeft, active);
			SetActive(indicatorFrontRight, active);
			SetActive(indicatorBackLeft, active);
			SetActive(indicatorBackRight, active);
		}
	}
	
	/// <summary>
	/// The flag stops a second coroutine from running alongside the first.
	/// </summary>
	public void StartBlinking()
	{
		if (!mBlinking)
		{
			StartCoroutine(Blink());
			mBlinking = true;
		}
	}

	public int Lane {
		get { return mLane; }
		set { mLane = value; }
	}

	/// <summary>
	/// Brake lights switch on only on the transition; DoUpdate slows the car while mBreaking is
	/// set.
	/// </summary>
	public void Break()
	{
		StartBlinking();
		if (!mBreaking)
		{
			SetActive(breakLightBackLeft, true);
			SetActive(breakLightBackRight, true);
		}
		mBreaking = true;
	}
	
	/// <summary>
	/// Ends braking but leaves the indicators blinking.
	/// </summary>
	public void Hunt()
	{
		StartBlinking();
		if (mBreaking)
		{
			SetActive(breakLightBackLeft, false);
			SetActive(breakLightBackRight, false);
		}
		mBreaking = false;
	}

	/// <summary>
	/// Wheel steer angle for AI cars only, at up to 6 degrees and triple that for trucks; dir 0.5
	/// on a truck gives 9 degrees.
	/// </summary>
	public void SteerTo(float dir)
	{
		if (mPlayerCar == null)
		{
			float maxSteer = 6.0f;
			if (mTruck != null)
				maxSteer *= 3.0f;

			if (wheelFrontLeft != null) wheelFrontLeft.steerAngle = maxSteer * dir;
			if (wheelFrontRight != null) wheelFrontRight.steerAngle = maxSteer * dir;
		}
	}

	/// <summary>
	/// The despawn message is forwarded into the mesh while it is still parented elsewhere, then
	/// the mesh is reattached to the root. Clearing mCrashedUpdateRunning ends a running
	/// CrashUpdateLoop.
	/// </summary>
	void OnDespawned(SpawnPool spawnPool)
	{
		if (mRigidbody != null && !mRigidbody.isKinematic)
			mRigidbody.velocity = Vector3.zero;
		if (meshTransform != null && meshTransform.parent != mTransform)
		{
			meshTransform.gameObject.BroadcastMessage("OnDespawned", spawnPool, SendMessageOptions.DontRequireReceiver);
			
			meshTransform.parent = mTransform;
		}
		if (text != null)
		{
			DamageIndicatorManager.Despawn(text);
			text = null;
		}
		
		EnableWheelMeshControllers(false);
		
		HasCrashedRP.Value = false;
		mHasCrashedWithPlayer = false;
		mCrashCounted = false;
		mCrashedUpdateRunning = false;
		mDespawned = true;
		mPeakAltitude = 0;
		text = null;
	}
	
	/// <summary>
	/// Returns the damage text to its manager so it does not stay behind when the car is disabled.
	/// </summary>
	void OnDisable()
	{
		if (text != null)
		{
			DamageIndicatorManager.Despawn(text);
			text = null;
		}
	}

	/// <summary>
	/// A mesh detached under another parent would outlive the car, so it is destroyed here.
	/// </summary>
	void OnDestroy()
	{
		if (meshTransform != null && meshTransform.parent != mTransform)
		{
			Destroy(meshTransform.gameObject);
		}
	}

	/// <summary>
	/// Runs once per frame while the car is crashed. The text shows while the window damage is at
	/// least 1 and the last hit is recent; an AI hit at t = 10 stays visible until 13. When the
	/// text hides, the window damage resets and the next hit starts a new count.
	/// </summary>
	private IEnumerator CrashUpdateLoop()
	{
		CarAvatar avatar = GetComponent<CarAvatar>();
		yield return null;
		while (HasCrashedRP.Value && mCrashedUpdateRunning)
		{
			float t = mDamageTime;
			if (mPlayerCar != null)
				t += DamageShowTimePlayer;
			else
				t += DamageShowTime;
			bool textVisible = mDamage >= 1 && Time.time < t;

			if (text == null)
			{
				if (textVisible)
				{
					// Trucks anchor the text on the tractor mesh.
					if (mTruck == null)
						text = DamageIndicatorManager.SpawnDamageIndicator(meshTransform, carInfo.damageIndicatorOffset);
					else
						text = DamageIndicatorManager.SpawnDamageIndicator(mTruck.tractorMesh, carInfo.damageIndicatorOffset);
				}
			}
			
			if (text != null && textVisible != false)
			{
				// Group separators come from the current culture; 12345 becomes "12,345 $" with a
				// comma culture.
				text.setText(string.Format("{0:#,0} $", (long)mDamage));
				text.gameObject.SetActive(true);
				
				text.transform.LookAt(GameCamera.mainCameraTransform);
				
				// Counts one for every frame the damage text is visible.
				PlayerCar.active.crashesActive++;
			}
			else
			{
				if (text != null)
					text.gameObject.SetActive(false);
				ClearDamage(false);
			}
			
			if (avatar != null)
				avatar.UpdatePosition();

			DoUpdate(Time.deltaTime);
			if (mTruck != null)
			{
				mTruck.UpdatePeakAltitude();
			}
			else if(mRigidbody != null)
			{
				// Non-truck cars track their own peak here, which also raises the player's global
				// maximum; trucks track theirs separately.
				float yPos = mRigidbody.position.y;
				if (yPos > mPeakAltitude)
				{
					mPeakAltitude = yPos;
					if (PlayerCar.active != null && yPos > PlayerCar.active.globalMaxPeakAltitude.Value)
						PlayerCar.active.globalMaxPeakAltitude.Value = yPos;
				}
			}

			yield return null;
		}

		mCrashedUpdateRunning = false;
	}
	
	public float GetSpinningPos()
	{
		return spinningPos;
	}
	
	public float peakAltitude { get { return mPeakAltitude; } }

	/// <summary>
	/// Releases both the current and the reserved lane slot without notifying the lane of a crash.
	/// </summary>
	public void RemoveLaneEntry()
	{
		if (LaneEntry != null)
		{
			LaneEntry.Lane.RemoveCarEntry(LaneEntry);
			LaneEntry = null;
		}
		
		if (mChangingEntry != null)
		{
			mChangingEntry.Lane.RemoveCarEntry(mChangingEntry);
			mChangingEntry = null;
		}
	}

	/// <summary>
	/// Returns true when the caller must stop updating. A despawn happens when the new part is
	/// missing, the old part was removed, the new part is a dummy or the car is behind its start,
	/// and the road agrees. The active player car is never removed, other player cars are
	/// destroyed, and AI cars go back to the pool.
	/// </summary>
	private bool CheckDespawn(AutobahnPart oldPart, AutobahnPart newPart)
	{
		if (mDespawned)
			return true;
		
		if ((newPart == null || (oldPart != null && oldPart.Removed) || newPart.dummy || mBahnPos < newPart.Start)
				&& mAutobahn.CanDespawn(oldPart, newPart, mReversed, mBahnPos))
		{
			if (mPlayerCar != null)
			{
				if (mPlayerCar == PlayerCar.active)
					return false;
				Destroy(gameObject);
			}
			else
			{
				Autobahn.Instance.VehiclesPool.Despawn(transform);
				if (text != null)
				{
					DamageIndicatorManager.Despawn(text);
					text = null;
				}
			}
			RemoveLaneEntry();
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// Only after the player has crashed: sweeps a capsule of half a lane radius forward along the
	/// velocity direction and wakes every rigidbody it touches.
	/// </summary>
	void RaycastWake(Quaternion velocityRotation)
	{
		if (PlayerCar.active != null && PlayerCar.active.car.HasCrashed)
		{
			Vector3 dir = velocityRotation * forwardVector;
			RaycastHit[] hits = Physics.CapsuleCastAll(mTransform.position, mTransform.position + dir * (length * 0.5f), AutobahnPart.LaneWidth * 0.5f, dir, length);
			foreach (RaycastHit hit in hits)
			{
				if (hit.collider.attachedRigidbody != null)
					hit.collider.attachedRigidbody.WakeUp();
			}
		}
	}

	/// <summary>
	/// Player cars are never pooled, so this does nothing for them.
	/// </summary>
	public void DespawnCar()
	{
		if (mPlayerCar == null)
		{
			Autobahn.Instance.VehiclesPool.Despawn(transform);
		}
	}

	public void DoUpdate(float deltaTime)
	{
		if (mDespawned)
			return;
		
		Vector3 pos = mTransform.position;
		// Below the water floor, AI cars go back to the pool and player cars freeze kinematic.
		if (pos.y < WaterController.waterGroundLevel)
		{
			// Car is underwater
			if (mPlayerCar == null)
			{
				Autobahn.Instance.VehiclesPool.Despawn(transform);
			}
			else if (mRigidbody != null)
			{
				mRigidbody.velocity = Vector3.zero;
				mRigidbody.isKinematic = true;
			}
		}

		if (mAutobahn == null)
			return;
		
		AutobahnPart prevAutobahnPart = mAutobahnPart;

		AutobahnPart part;
		// Once crashed, the road position only moves forward to the farthest point any body has
		// reached; trucks check tractor and trailer separately. The subjects are not notified on
		// this path.
		if (HasCrashedRP.Value)
		{
			if (mAutobahnPart != null)
			{
				float maxHeight;
				float newBahnPos;
				if (mTruck == null)
				{
					newBahnPos = mAutobahnPart.GetBahnPosition(pos, out maxHeight);
					if (newBahnPos > mBahnPos)
						mBahnPos = newBahnPos;
				}
				else
				{
					newBahnPos = mAutobahnPart.GetBahnPosition(mTruck.tractor.transform.position, out maxHeight);
					if (newBahnPos > mBahnPos)
						mBahnPos = newBahnPos;
					
					newBahnPos = mAutobahnPart.GetBahnPosition(mTruck.trailer.transform.position, out maxHeight);
					if (newBahnPos > mBahnPos)
						mBahnPos = newBahnPos;
				}
				
				part = mAutobahn.GetPart(mBahnPos, mAutobahnPart);
				if (part != null)
					mAutobahnPart = part;
				
				if (mPlayerCar == null)
					CheckDespawn(prevAutobahnPart, part);
			}
			return;
		}
		
		// With an initial speed of 30 and dt 0.02, braking goes 30 to 29.8, and speed never drops
		// below half the initial value, 15.
		if (mBreaking)
		{
			if (speed > mInitialSpeed)
				speed = Mathf.Lerp(speed, mInitialSpeed, Time.deltaTime * 2);
			speed -= BreakVelocity * deltaTime;
			if (speed < mInitialSpeed * 0.5f)
				speed = mInitialSpeed * 0.5f;
		}
		
		float bahnPosFact = !mReversed ? 1.0f : -1.0f;
		mBahnPos += bahnPosFact * deltaTime * speed;

		mScoredBahnPos = mBahnPos;
		if (mBahnPosSubject != null)
			mBahnPosSubject.OnNext(mBahnPos);
		if (mScoredBahnPosSubject != null)
			mScoredBahnPosSubject.OnNext(mScoredBahnPos);

		part = mAutobahn.GetPart(mBahnPos, mAutobahnPart);
		
		// The new part is taken only if the car survives the despawn check.
		if (CheckDespawn(prevAutobahnPart, part))
			return;
		
		if (part != null)
			mAutobahnPart = part;
		
		Quaternion modelRotation = !mReversed ? this.modelRotation : modelRotationReversed;

		Quaternion velocityRotation = mAutobahnPart.GetCarRotation(mBahnPos);

		modelRotation = velocityRotation * modelRotation;
		Quaternion orientationVelRotation = modelRotation;

		bool raycastWake = false;
		// Stores the previous and current road orientation so UpdateCameraToCarTransform can blend
		// between them.
		if (mPlayerCar != null)
		{
			mPlayerCar.cameraRotation0 = mPlayerCar.cameraRotation1;
			mPlayerCar.cameraRotation1 = orientationVelRotation;
		}

		if (mChangingLane != LaneChangeDirection.None)
		{
			// A change may end at |lane| up to 4, or up to 3 in tank mode; a change past that is
			// cancelled.
			int maxLaneCount = 5;
			if (tankMode)	// Only change lane twice ingame
				maxLaneCount = 4;

			if (Mathf.Abs(mLane + mChangingLane) < maxLaneCount)
			{
				// Progress grows by deltaTime·speed/15, so a change takes 0.3 s at speed 50 and
				// 0.6 s at speed 25.
				mChangingLanePos += deltaTime / 0.3f / (50.0f / speed);
				
				// Yaw rises to 10 degrees over the first quarter, holds through the middle and
				// falls back over the last quarter; the side is set by the step direction and
				// flipped for reversed cars.
				if (mChangingLanePos < 0.25f)
				{
					modelRotation = modelRotation * Quaternion.Euler(0, mChangingLanePos / 0.25f * 10.0f * Mathf.Sign(mChangingLane) * bahnPosFact, 0);
				}
				else if (mChangingLanePos < 0.75f)
				{
					modelRotation = modelRotation * Quaternion.Euler(0, 10.0f * Mathf.Sign(mChangingLane) * bahnPosFact, 0);
				}
				else if (mChangingLanePos < 1.0f)
				{
					modelRotation = modelRotation * Quaternion.Euler(0, (1.0f - mChangingLanePos) / 0.25f * 10.0f * Mathf.Sign(mChangingLane) * bahnPosFact, 0);
				}
				
				// Crossing beyond lane ±3, this car is crashed at the end of the update once the
				// change is 20% done.
				if (mChangingLanePos >= 0.2f && Mathf.Abs(mLane + mChangingLane) > 3) // highway crossing
				{
					raycastWake = true;
				}
				
				// On completion the lane index moves, the reserved entry replaces the old one and
				// at most one queued step in the queue's direction starts.
				if (mChangingLanePos >= 1.0f)
				{
					mLane += mChangingLane;
					mChangingLane = LaneChangeDirection.None;
					mChangingLanePos = 0;
					
					if (LaneEntry != null)
					{
						LaneEntry.Lane.RemoveCarEntry(LaneEntry);
					}
						
					LaneEntry = mChangingEntry;
					mChangingEntry = null;
					
					if (mLaneChangeQueue > 0)
					{
						mLaneChangeQueue = 0;
						ChangeLane(1);
					}
					else if (mLaneChangeQueue < 0)
					{
						mLaneChangeQueue = 0;
						ChangeLane(-1);
					}
				}
			}
			else
			{
				mChangingLane = LaneChangeDirection.None;
				mChangingLanePos = 0;
			}
		}
		
		float yPos = 0;
		if (spinning)
		{
			// On the first spin frame, sparks spawn at both front wheels and the shadow is hidden.
			if (!spinningStarted)
			{
				ParticleEmitter sparks = CarGlobals.Active.sparks;
				if (sparks != null)
				{
					ParticleEmitter particle = Autobahn.Instance.ParticlesPool.Spawn(sparks, wheelFrontLeft.transform.position, Quaternion.identity);
					if (particle != null)
						particle.worldVelocity = mVelocity;
					particle = Autobahn.Instance.ParticlesPool.Spawn(sparks, wheelFrontRight.transform.position, Quaternion.identity);
					if (particle != null)
						particle.worldVelocity = mVelocity;
				}
				if (shadow != null)
					shadow.gameObject.SetActive(false);

				spinningStarted = true;
			}
			
			// One full spin takes (spinKeyframes.Length / 2) * 0.02 seconds; with 63 pairs that is 1.26
			// s, so spinningPos gains about 286 degrees per second.
			spinningPos += deltaTime * 360.0f / ((spinKeyframes.Length / 2) * 0.02f);
			// The spin ends at a full turn and restores the shadow.
			if (spinningPos >= 360)
			{
				spinning = false;
				spinningStarted = false;
				spinningPos = 0;
				if (shadow != null)
					shadow.gameObject.SetActive(true);
			}
			else
			{
				// Maps spin progress onto the keyframe index range, then blends pair r into the
				// next pair with fraction q; at 180 degrees it sits halfway through the table.
				float fpos = spinningPos / 360.0f;
				if (fpos > 1.0f) fpos = 1.0f;
				fpos *= spinKeyframes.Length / 2 - 1;
				float f = Mathf.Floor(fpos);
				float q = fpos - f;
				
				int r = (int)f;
				if (r < 0) r = 0;
				if (r >= spinKeyframes.Length / 2)
					r = spinKeyframes.Length / 2 - 1;
				int s = r + 1;
				if (s >= spinKeyframes.Length / 2)
					s = spinKeyframes.Length / 2 - 1;
				
				float ax = spinKeyframes[r * 2 + 1];
				float bx = spinKeyframes[s * 2 + 1];
				float ay = spinKeyframes[r * 2 + 0];
				float by = spinKeyframes[s * 2 + 0];
				
				// Keeps the blend on the short side of the jump; 174.7 and -177.3 become 174.7 and
				// 182.7, so the midpoint is 178.7 rather than about -1.3.
				if (ax < 0 && bx >= 90)
					ax += 360.0f;
				else if (bx < 0 && ax >= 90)
					bx += 360.0f;
				
				float fx = ax * (1 - q) + bx * q;
				modelRotation = modelRotation * Quaternion.Euler(-fx, 0, 0);
				
				float fy = ay * (1 - q) + by * q;
				// Blends the keyframe height into a sine arc peaking at 8.5 by the square root of
				// progress; at 25%, qq is 0.5, so the result is half keyframe height and half of
				// about 6.0.
				yPos = Mathf.Sin(spinningPos / 360.0f * Mathf.PI) * 8.5f;
				float qq = Mathf.Sqrt(spinningPos / 360.0f);
				yPos = fy * (1 - qq) + yPos * qq;
			}
		}

		mLastFramePos = pos;

		if (mTruck != null)
		{
			// The truck's centre sits between its two parts: with length 16 and hanger 6, the
			// hanger is placed 3 ahead and the tractor-trailer 5 behind, with both mirrored when
			// reversed.
			float hangerLoneHalf = mTruck.hangerLength * 0.5f * bahnPosFact;
			float tractorTrailerHalf = (length - mTruck.hangerLength) * 0.5f * bahnPosFact;
			float hangerBahnPos = mBahnPos + hangerLoneHalf;
			float tractorTrailerBahnPos = mBahnPos - tractorTrailerHalf;
			AutobahnPart hangerPart = mAutobahn.GetPart(hangerBahnPos, mAutobahnPart);
			AutobahnPart tractorTrailerPart = mAutobahn.GetPart(tractorTrailerBahnPos, mAutobahnPart);
			
			// Positions past the known parts fall back to the car's current part.
			if (hangerPart == null)
				hangerPart = mAutobahnPart;
			if (tractorTrailerPart == null)
				tractorTrailerPart = mAutobahnPart;
			
			Vector3 hp = hangerPart.GetCarPosition(hangerBahnPos, mLane);

			Quaternion vr = !mReversed ? this.modelRotation : modelRotationReversed;
			Quaternion thangerVelocityRotation = hangerPart.GetCarRotation(hangerBahnPos);
			vr = thangerVelocityRotation * vr;

			mVelocity = vr * forwardVector * speed;
			mVelocityDir = vr * forwardVector;
			
			Quaternion tr = !mReversed ? this.modelRotation : modelRotationReversed;
			Quaternion ttVelocityRotation = tractorTrailerPart.GetCarRotation(tractorTrailerBahnPos);
			tr = ttVelocityRotation * tr;
			Vector3 dv = tr * forwardVector * speed;

			mTruck.UpdateTransform(hp, modelRotation, tr);
			mTruck.SetVelocity(mVelocity, dv); // Save velocity for despawn
		}
		else
		{
			// The square root front-loads the sideways move; at progress 0.25 the car is already
			// half a lane across.
			float lanePos = mLane;
			if (mChangingLane != LaneChangeDirection.None)
				lanePos += Mathf.Sqrt(mChangingLanePos) * mChangingLane;
			
			Vector3 p = mAutobahnPart.GetCarPosition(mBahnPos, lanePos);
			// Height comes only from the spin, or 0, not from the road part.
			p.y = yPos;
			
			if (classicTankMode)
			{
				// In tank mode, cars in lane 0 or heading into it sit at the part's centre height.
				if (lanePos == 0 || lanePos + mChangingLane == 0)
				{
					p.y += mAutobahnPart.centerHeight;
				}
			}
			
			Vector3 forwardDir = forwardVector;
			// While spinning, the velocity points diagonally backward to the side of the lane
			// change; its components give it length 2, so mVelocity is twice the speed in
			// magnitude.
			if (spinning)
				forwardDir = !(mChangingLane > 0) ? new Vector3(-Mathf.Sqrt(2.0f), 0, -Mathf.Sqrt(2.0f)) : new Vector3(Mathf.Sqrt(2.0f), 0, -Mathf.Sqrt(2.0f));
			
			mVelocity = orientationVelRotation * forwardDir * speed;
			mVelocityDir = orientationVelRotation * forwardVector;

			if (mRigidbody != null)
			{
				// Only the player's body gets its velocity set here; AI bodies are teleported, and
				// the player body is moved with MovePosition and MoveRotation.
				bool isRoadAi = mPlayerCar == null;
				mRigidbody.interpolation = RigidbodyInterpolation.None;
				if (!isRoadAi)
				{
					// Set new velocity
					mRigidbody.velocity = orientationVelRotation * forwardVector * speed;
				}
					
				if (mPlayerCar == null)
				{
					mRigidbody.position = p;
					mRigidbody.rotation = modelRotation;
				}
				else
				{
					mRigidbody.MovePosition(p);
					mRigidbody.MoveRotation(modelRotation);
					mPlayerCar.UpdatePosition(p, modelRotation);
				}

				if (meshTransform != null)
				{
					// The first time, the mesh moves under the road's mesh parent, interpolation
					// starts and the local pose is set.
					if (mAutobahn != null && meshTransform.parent != mAutobahn.carMeshParent)
					{
						meshTransform.parent = mAutobahn.carMeshParent;
						InterpolatedTransform it = meshTransform.GetComponent<InterpolatedTransform>();
						if (it != null)
							it.StartInterpolating(mRigidbody.transform, p, modelRotation);
						else if (mPlayerCar != null)
							mPlayerCar.StartInterpolating(p, modelRotation);
						
						meshTransform.localPosition = p;
						meshTransform.localRotation = modelRotation;
					}
					
					// If the mesh still has another parent, its world pose is set directly.
					if (meshTransform.parent != mAutobahn.carMeshParent)
					{
						// Safety
						meshTransform.position = p;
						meshTransform.rotation = modelRotation;
					}
				}
			}
			else
			{
				// Without a rigidbody, the root moves and the mesh stays centred on it.
				mTransform.localPosition = p;
				mTransform.localRotation = modelRotation;
				if (meshTransform != null)
				{
					meshTransform.localPosition = Vector3.zero;
					meshTransform.localRotation = Quaternion.identity;
				}
			}
			
			if (wheelMeshes != null)
			{
				for (int i = 0; i < wheelMeshes.Length; i++)
				{
					wheelMeshes[i].SetRotationUsingBahnPosition(mBahnPos);
				}
			}
		}
		
		// On the first frame, the last position is taken after placement so later velocity
		// estimates do not start from the spawn point.
		if (mFirstFrame)
		{
			mLastFramePos = mTransform.position;
			mFirstFrame = false;
		}
		
		// Only cars that can close in check the car ahead; a car driving at or below its initial
		// speed without braking is skipped. For a reversed car, the car before it runs the check
		// against it.
		if (mPlayerCar != null || speed > mInitialSpeed || mBreaking)
		{
            if (!mReversed)
            {
                if (LaneEntry != null && LaneEntry.Next != null)
                    CheckCrashWithNextCar(LaneEntry.Next.Car);
            }
            else if (LaneEntry != null && LaneEntry.Prev != null && LaneEntry.Prev.Car != null)
            {
                LaneEntry.Prev.Car.CheckCrashWithNextCar(this);
            }
		}

		if (raycastWake)
			Crash(0);
	}

	/// <summary>
	/// Overlap test of open intervals; a car at 100 with length 4 covers 98 to 102, so the range
	/// 102 to 110 does not overlap.
	/// </summary>
	public bool InRange(float lo, float hi)
	{
		float lowerBound = mBahnPos - length * 0.5f;
		float upperBound = mBahnPos + length * 0.5f;
		return lo < upperBound && lowerBound < hi;
	}
	
	/// <summary>
	/// Only player cars move the camera. After a crash, the camera follows the road position in the
	/// current lane instead of the mesh, and the pivot is placed at the road centre.
	/// </summary>
	public void UpdateCameraToBahnPos(GameObject camera, float bahnPos, bool setRotation, Transform curvedWorldPivot)
	{
		if (mPlayerCar == null)
			return;
		
		AutobahnPart cameraPart = mAutobahn.GetPart(bahnPos, mAutobahnPart);
		if (cameraPart == null)
			cameraPart = mAutobahnPart;
		
		float lane = mLane + Mathf.Sqrt(mChangingLanePos) * mChangingLane;
		Vector3 pos = meshTransform != null ? meshTransform.position : mTransform.position;
		pos.y = 0;

		if (HasCrashedRP.Value)
			pos = cameraPart.GetCarPosition(bahnPos, lane);
		
		float cameraDist = mPlayerCar.cameraDistance;
		cameraPart.UpdateCamera(camera, pos, bahnPos, lane, setRotation, cameraDist);
		
		if (curvedWorldPivot != null)
			curvedWorldPivot.position = cameraPart.GetCarPosition(bahnPos, 0.0f);
	}

	/// <summary>
	/// Keeps the camera's current height, places its parent cameraDist along the blended road
	/// rotation times the model rotation, and pitches it down 33 degrees.
	/// </summary>
	public void UpdateCameraToCarTransform(GameObject camera)
	{
		if (mPlayerCar == null)
			return;

		Vector3 pos = meshTransform != null ? meshTransform.position : mTransform.position;
		Quaternion rotation = meshTransform != null ? meshTransform.rotation : mTransform.rotation;
		if (mPlayerCar != null)
		{
			rotation = Quaternion.Slerp(mPlayerCar.cameraRotation0, mPlayerCar.cameraRotation1, InterpolationManager.InterpolationAlpha);
		}
		
		pos.y = 0;

		float cameraDist = mPlayerCar.cameraDistance;
		float cameraHeight = camera.transform.position.y;
		Quaternion cameraRotation = rotation * modelRotation;
		Vector3 cameraPos = pos + cameraRotation * new Vector3(0, cameraHeight, cameraDist);
		
		cameraPos.y = cameraHeight;
		
		Transform camT = camera.transform.parent;
		camT.position = cameraPos;
		camT.rotation = cameraRotation * Quaternion.Euler(33, 0, 0);
	}

	/// <summary>
	/// While driving under speed control, the camera follows the car without fog. Otherwise it
	/// targets a road position at most 25 behind the car, and the parent's position is restored so
	/// the crash camera controller moves it toward ctrl.targetPos.
	/// </summary>
	public void UpdateCamera(GameObject camera, Transform curvedWorldPivot)
	{
		if (mAutobahn == null || mAutobahnPart == null || mPlayerCar == null)
			return;
		
		CrashCamController ctrl = CrashCamController.Instance;
		
		if (!HasCrashedRP.Value && mPlayerCar.SpeedControlEnabled)
		{
			GameScene.DisableFog();
			UpdateCameraToCarTransform(camera);
			if (ctrl.targetSet)
				ctrl.targetPos = camera.transform.position;
		}
		else
		{
			GameScene.EnableFog(true);

			GameCamera.mainCamera.GetComponent<CameraRotate>().locked = false;
			float maxBehind = 25.0f;
			float bahnPos = Mathf.Max(mScoredBahnPos, mBahnPos - maxBehind);
			Vector3 pos = camera.transform.parent.position;
			UpdateCameraToBahnPos(camera, bahnPos, false, curvedWorldPivot);
			ctrl.targetPos = camera.transform.parent.position;
			camera.transform.parent.position = pos;
		}
	}

	/// <summary>
	/// Predicts one frame ahead whether the next car's rear passes this car's front. At 100 (length
	/// 4, speed 30) against 105 (length 4, speed 20) with dt 0.02, that is 103.4 against 102.6, so
	/// there is no crash. Only AI cars are crashed and damaged.
	/// </summary>
	public void CheckCrashWithNextCar(Car nextCar)
	{
		float dt = Time.deltaTime;
		if (nextCar != null && nextCar.BahnPosition - nextCar.length * 0.5f + nextCar.BahnSpeed * dt < BahnPosition + length * 0.5f + BahnSpeed * dt)
		{
			float relVel = (nextCar.ActualVelocity - ActualVelocity).magnitude;

			if (nextCar.playerCar == null)
			{
				nextCar.Crash(relVel);
				nextCar.ApplySimpleDamage(relVel, nextCar.mRigidbody);
			}

			mInitialCrashVel = relVel;
			if (mPlayerCar == null)
			{
				Crash(relVel);
				ApplySimpleDamage(relVel, mRigidbody);
			}
		}
	}

	public bool wasUnderwater { get { return mWasUnderwater; } }
	
	/// <summary>
	/// Gives this car strong camera interest for 10 seconds from now.
	/// </summary>
	public void setInWater()
	{
		mWaterCamInterest = true;
		mTimeHitWater = Time.time;
	}

	/// <summary>
	/// The drowning is reported once per spawn.
	/// </summary>
	public void setUnderwater()
	{
		if (!mWasUnderwater && PlayerCar.active != null)
			PlayerCar.active.CarDrowned();
		
		mWasUnderwater = true;

		if (mPlayerCar != null)
			mPlayerCar.CheckForDiveBuddy();
	}

	/// <summary>
	/// Only increases of the underwater fraction cause damage, in proportion to the increase.
	/// </summary>
	public void SetUnderwaterFact(float fact, Rigidbody body)
	{
		if (fact > mMaxUnderwaterFact)
		{
			float relVelocityFact = fact - mMaxUnderwaterFact;
			ApplySimpleDamage(WaterDamageVelocityConstant * relVelocityFact, body);
			mMaxUnderwaterFact = fact;
		}
	}
	
	public void ReplaceWheels(WheelMesh newWheelMesh)
	{
		if (newWheelMesh == null)
			return;
		
		Debug.Log("Replacing wheel with: " + newWheelMesh.name);
		
		// Searches the whole mesh hierarchy for wheel controllers, not the cached wheelMeshes
		// array.
		WheelMeshController[] wmcs = meshTransform.GetComponentsInChildren<WheelMeshController>();
		foreach (var wmc in wmcs)
		{
			wmc.ReplaceWheelMesh(newWheelMesh);
		}
	}

	public void ReplaceMaterial(Material material)
	{
		if (material == null)
			return;
		
		Debug.Log("Applying material: " + material.name, material);

		MaterialLayers layers = GetComponent<MaterialLayers>();
		if (layers != null)
			layers.ApplyMaterialToLayer("Main", material);
	}

	/// <summary>
	/// The previous power-up is removed at once so the new one does not share the name with it. The
	/// new one is parented without keeping world values, and anchors are placed from the list
	/// matched to this car's info name; anchors missing from the prefab are skipped.
	/// </summary>
	public void ReplacePowerUp(PowerUpInfo powerUp, PlayerCar playerCar)
	{
		Transform tr = transform.Find("PowerUp");
		if (tr != null)
			DestroyImmediate(tr.gameObject);

		if (powerUp == null || powerUp.powerUpPrefab == null || string.IsNullOrEmpty(powerUp.key))
			return;

		GameObject puGO = Instantiate(powerUp.powerUpPrefab, Vector3.zero, Quaternion.identity);
		puGO.transform.localScale = Vector3.one;
		puGO.transform.SetParent(transform, false);
		puGO.name = "PowerUp";

		IPowerUp ipup = puGO.GetComponent<IPowerUp>();
		ipup.AddToCar(this, playerCar, mRigidbody);

		//Find AnchorList for thisLevel
		PowerUpInfo.AnchorListForModel anchorList = powerUp.anchorsForModels.Find(obj => obj.modelId == this.carInfo.name);

		if(anchorList == null || anchorList.anchors == null)
		{
			Debug.LogError("No anchorList found for modelName: " + this.carInfo.name);
			return;
		}

		//Set anchor point on Car
		for (int i = 0, count = anchorList.anchors.Count; i < count; ++i)
		{
			Transform anchorTr = puGO.transform.Find(anchorList.anchors[i].name);
			if (anchorTr == null)
				continue;
			
			anchorTr.localPosition = anchorList.anchors[i].position;
			anchorTr.localRotation = anchorList.anchors[i].rotation;
			anchorTr.localScale = anchorList.anchors[i].scale;
		}
	}

	/// <summary>
	/// Interest decays by 5000 per second. Each body scores from its damage, its speed, its
	/// distance from the camera and its height; a higher score pulls the value halfway toward it.
	/// The result is clamped to 0 to 100000 and averaged with the total.
	/// </summary>
	private void checkInterestValue()
	{
		if (HasCrashedRP.Value)
		{
			CrashCamController controller = CrashCamController.Instance;
			interestVal -= 5000 * Time.deltaTime;
			int bodyIndex = 0;
			float cumSum = 0;
			for (int i = 0; i < Rigidbodies.Length; i++)
			{
				float bodyInterest = 0;
				if (mDamagePerBody != null)
					bodyInterest += mDamagePerBody[i] * .1f;
				if (Rigidbodies[i] != null)
				{
					if (Rigidbodies[i].velocity.sqrMagnitude > CameraFollowMinVelocity * CameraFollowMinVelocity)
					{
                        bodyInterest += Rigidbodies[i].velocity.sqrMagnitude * 50f;
						bodyInterest -= (Rigidbodies[i].transform.position - GameCamera.mainCameraTransform.position).sqrMagnitude;
						bodyInterest -= Rigidbodies[i].transform.position.y * Rigidbodies[i].transform.position.y * 100;
						if (Rigidbodies[i].velocity.sqrMagnitude == 0)
							bodyInterest = 0;
					}
					else
						bodyInterest = 0;
				}
				//little hack for player car crash - at least in the beginning we want to use camera on body to show the crash 
				if (mPlayerCar != null)
				{
					// The player car's body gets a fixed bonus while it moves, so the camera stays
					// on the player's crash early on.
					if (mRigidbody.velocity.sqrMagnitude > CameraFollowMinVelocity * CameraFollowMinVelocity)
						bodyInterest += 2000.0f;
				}
				
				if (mWaterCamInterest)
				{
					bodyInterest += 10000;
					if (Time.time - mTimeHitWater > 10)
						mWaterCamInterest = false;
				}
				if (bodyInterest > interestVal)
				{
					interestVal = (bodyInterest + interestVal) / 2;
					bodyIndex = i;
				}
				cumSum += bodyInterest;
			}
			
			if (interestVal < 0) interestVal = 0;
			if (interestVal > 100000) interestVal = 100000;
			if (interestVal < cumSum)
				interestVal = (interestVal + cumSum) / (Rigidbodies.Length + 1);

			// Finally, update the current camController car interest value
			if (controller.carTarget == this) controller.mostInterstingVal = interestVal;
		}
	}

    public void Honk()
    {
        AudioController.Play(honkSoundID);
    }
	
	/// <summary>
	/// Recomputes the shield when tank or tutorial mode changes after Awake.
	/// </summary>
	public void UpdateCandyTankMode()
    {
        mShield = mPlayerCar != null && tankMode;
    }
}
