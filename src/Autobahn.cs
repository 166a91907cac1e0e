/*
 * Streams an endless road made of linked AutobahnPart segments, each indexed by a running distance
 * along the road, and runs the traffic and coins on it. LateUpdate appends segments ahead of the
 * player and retires segments behind, using queued spawn infos from world tiles, from a terrain
 * part, or from random rolls. Every appended segment advances the shared next-part offset,
 * position and yaw, then places coins up to its end. Six Lane objects hold traffic: LateUpdate
 * refills each lane's spawn queue and spawns cars at the ends of the live road, and FixedUpdate
 * moves them. DoStart waits for the spawn pools, builds the first stretch, then completes OnReady.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UniRx;
using PathologicalGames;

public class Autobahn : MonoBehaviour
{
	public Transform partOpen;
	public Transform partOpenToBase;
	public Transform partBaseToOpen;
	public Transform partBase;
	public Transform partBaseStretched;
	public Transform partBridge;
	public Transform partCurve15;
	public Transform partCurveOpen15;
	public Transform partParkingSpace;
	public PhysicMaterial asphaltMaterial;
	public GameObject conePrefab;
	public TerrainPart terrainPart;

	public SceneLoader worldTileLoader;
	/// <summary>
	/// Filled in DoStart with every root object of the static scene that has a WorldTile component.
	/// </summary>
	private RoadSystem.WorldTile[] mWorldTiles;
	private int mNextWorldTileIdx = 0;
	/// <summary>
	/// Non-null only in world-tile mode; AppendNextPart, NumStraightsAhead and
	/// IsNextPartCurvedOrUnknown use it to pick between the tile, terrain and random sources.
	/// </summary>
	private RoadSystem.WorldTileInstance mLastWorldTile;

	public bool tutorialMode;
	public bool doPerformanceTest;

	public GameObject cameraObj;
	public GameObject backgroundPlane;
	public TextMesh infoTextPrefab;

	public bool randomizeWorldTiles = true;

	public float partLength = 15f;
	public List<Collectable> collectables = new List<Collectable>();

	public List<Transform> trees = new List<Transform>();

	/// <summary>
	/// History of chosen tile indices, grown on demand by GetWorldTile so a look-ahead for index N
	/// and the later creation of tile N get the same tile.
	/// </summary>
	private List<int> mSelectedWorldTiles = new List<int>();

	/// <summary>
	/// Static and kept with DontDestroyOnLoad, so one parent object is shared by every Autobahn
	/// instance across scene loads.
	/// </summary>
	private static Transform msCarMeshParent;
	public Transform carMeshParent { get { return msCarMeshParent; } }

	public RoadSystem.WorldTile[] worldTiles { get { return mWorldTiles; } }

	/// <summary>
	/// An AsyncSubject replays its single value to subscribers that arrive after OnCompleted, so
	/// late listeners still get the ready callback.
	/// </summary>
	private AsyncSubject<Autobahn> mOnReady = new AsyncSubject<Autobahn>();
	public IObservable<Autobahn> OnReady { get { return mOnReady; } }

	// Singleton
	private static Autobahn msInstance;
	/// <summary>
	/// Set in Awake and cleared in OnDestroy only while it still points at this object.
	/// </summary>
	public static Autobahn Instance { get { return msInstance; } }

	/// <summary>
	/// Number of coins forced onto lane 3 at the start of the tutorial before the phase-based lane
	/// choice takes over.
	/// </summary>
	public static readonly int ksTutorialModeCoinsRightLane = 3;

	public bool spawnTraffic = true;
	public bool spawnCollectables = true;

	private int mNextPartId = 0;
	/// <summary>
	/// Road distance at which the next appended part starts; mNextPartPosition and
	/// mNextPartRotation (yaw in degrees) are its world pose, and all three advance together on
	/// every append.
	/// </summary>
	private float mNextPartOffset = 0f;
	private float mNextPartRotation = 0f;
	/// <summary>
	/// Road distances of the next coin slot and the next possible cone; both only move forward.
	/// </summary>
	private float mNextCoin = 50f;
	private float mNextCone = 70f;
	/// <summary>
	/// Multiplies the coin lane: +1 puts coins on positive lanes, -1 on negative lanes, and 0
	/// during the middle of an open-road stretch.
	/// </summary>
	private int mCoinLaneSign = 1;
	private int mPrevCoinLaneSign = 1;
	private int mLastCoinLane;

	/// <summary>
	/// Reciprocal of the summed collectable weights, so weight times this factor is a probability
	/// between 0 and 1.
	/// </summary>
	private float mCollectableDistributionFact = 1f;
	private float mCollectableDistributionSum;
	private Collectable mNextCollectable;

	private Vector3 mNextPartPosition = Vector3.zero;

	private List<Car> mCarsAndTrucks = new List<Car>();
	/// <summary>
	/// Spawn-weight totals for plain cars and for trucks, kept apart so truck weight can be left
	/// out on some lanes.
	/// </summary>
	private float mCarFactSum = 0;
	private float mTruckFactSum = 0;
	public Car overwriteCar;

	[PersistentEnum]
	public enum TutorialModePhase
	{
		Initial = 1,
		ChangedLane = 2,
	}

	private Autobahn.TutorialModePhase mTutorialModePhase = Autobahn.TutorialModePhase.Initial;

	private int mTerrainPartRound;
	private int mTerrainSeed;

	private int mTutorialModeCoinsSpawned;
	private CarAvatar mActiveCarAvatar;

	private RoadSystem.IRoadSystem mRoadSystem;
	public RoadSystem.IRoadSystem roadSystem { get { return mRoadSystem; } }

	/// <summary>
	/// Percent chance per closed straight part, after at least 10 such parts, to queue an open-road
	/// stretch.
	/// </summary>
	public int roadOpenProbability = 3;
	/// <summary>
	/// Target count of open parts per stretch; AppendNextPart raises values below 4 to 4.
	/// </summary>
	public int openRoadLength = 15;
	private Car mPlayerCar;

	public AutobahnPart FirstActivePart { get { return mParts.FirstOrDefault(); } }
	public AutobahnPart LastActivePart { get { return mParts.Count > 0 ? mParts[mParts.Count - 1] : null; } }

	private List<Car> mCarList = new List<Car>();
	private SimplePool<AutobahnPart> mAutobahnPartPool = new SimplePool<AutobahnPart>();

	/// <summary>
	/// Road kept behind the player before parts are retired, road built ahead, margin cars are kept
	/// from the far end, and extra room used while crashed.
	/// </summary>
	private float mRoadBehind = 120f;
	private float mRoadAhead = 250f;
	private float mRoadAheadSpawnBuffer = 10f;
	private float mRoadExtraCrashed = 50f;

	/// <summary>
	/// Placement used for a new car when no part covers its spawn distance.
	/// </summary>
	private Vector3 objectSpawnPos = new Vector3(0f, 1000f, 0f);

	protected bool mGameStarted;
	private int mCarsAfterCrash = 0;
	private int mMaxCarsAfterCrash = int.MaxValue;
	/// <summary>
	/// Retired parts stay visible in mDespawnQueue until it holds this many; only then is the
	/// oldest one really returned to the pools.
	/// </summary>
	private int mDespawnQueueMax = 8;

	/// <summary>
	/// Parts placed since the road last switched between open and closed; drives coin lane flips
	/// and when open stretches may start or must end.
	/// </summary>
	private int mRoadTypeCounter = 0;
	private bool mRoadOpen = false;
	private bool mRoadOpeningQueued = false;

	private bool mCollisionMode = false;
	/// <summary>
	/// Side that collision mode blocks: -1 negative lanes, +1 positive lanes, 0 both.
	/// </summary>
	private int mCollisionSide = 0;

	private SpawnPool mBahnPool;
	private SpawnPool mVehiclesPool;
	private SpawnPool mCollectablesPool;
	private SpawnPool mParticlesPool;
	private SpawnPool mDecorPool;
	private SpawnPool mVegetationPool;
	private SpawnPool mShurikenPool;

	/// <summary>
	/// Live parts sorted by ascending Start with no gaps; GetPart's binary search depends on that
	/// order.
	/// </summary>
	private List<AutobahnPart> mParts = new List<AutobahnPart>();
	private List<AutobahnPart> mDespawnQueue = new List<AutobahnPart>();

	public SpawnPool VehiclesPool { get { return mVehiclesPool; } }
	public SpawnPool CollectablesPool { get { return mCollectablesPool; } }
	public SpawnPool VegetationPool { get { return mVegetationPool; } }

	/// <summary>
	/// Looked up lazily because callers may need it before DoStart has fetched the other pools.
	/// </summary>
	public SpawnPool ParticlesPool
	{
		get
		{
			if (mParticlesPool == null)
				mParticlesPool = PoolManager.Pools["Particles"];
			return mParticlesPool;
		}
	}

	public SpawnPool DecorPool { get { return mDecorPool; } }
	public SpawnPool ShurikenPool { get { return mShurikenPool; } }

	public AutobahnCamera autobahnCamera;

	/// <summary>
	/// Stretched pieces: one sits past the last live part as a dummy part 100000 long, the other is
	/// turned round at the start of the oldest kept part, so the road seems to go on.
	/// </summary>
	private Transform mStretchedPartBack;
	private Transform mStretchedPart;
	private AutobahnPart mStretchedPartInfo;

	public List<GameObject> parkingSpaceObjects = new List<GameObject>();
	private List<Renderer[]> mParkingSpaceRenderers = new List<Renderer[]>();

	private List<AutobahnLabel> mLabels = new List<AutobahnLabel>();

	/// <summary>
	/// Drained in LateUpdate in key order once a key falls below the far spawn limit.
	/// </summary>
	private PriorityQueue<float, QueuedCollectable> mCollectableSpawnQueue = new PriorityQueue<float, QueuedCollectable>();

	private List<SocialManagerLegacy.IProfile> mFriendSet = new List<SocialManagerLegacy.IProfile>();

	private float savedSpeed = 0.0f;

	public Transform curvedWorldPivot;

	// Structure for terrain parts
	private LinkedList<AutobahnPartSpawnInfo> nextParts = new LinkedList<AutobahnPartSpawnInfo>();

	// Audio
	public float trafficDistanceFact = 3f;
	/// <summary>
	/// Rate, per minute, at which trafficDistanceFact falls toward its floor of 1 in LateUpdate.
	/// </summary>
	public float trafficDistanceFactLossPerMinute = 1f;

	/// <summary>
	/// Index 0..2 holds lane ids -3..-1 and index 3..5 holds lane ids 1..3; GetLane does the
	/// mapping.
	/// </summary>
	private Lane[] mLanes = new Lane[6];

	private float mTimeForHonks = 0f;
	public float maxTimeBetweenHonks = 8f;
	public float minTimeBetweenHonks = 3f;

	private int mChildObjectId;

	/// <summary>
	/// Always true unless the player has crashed. While crashed, a forward despawn waits until
	/// bahnPos passes the end of the last live part plus mRoadExtraCrashed, and a reversed one
	/// until bahnPos drops below the oldest kept start (despawn queue first, else live parts) minus
	/// that margin. Example: last part starts at 300, length 15, margin 50 gives true only past
	/// 365. InitPlayerCar sets the margin to 0.
	/// </summary>
	public bool CanDespawn(AutobahnPart oldPart, AutobahnPart newPart, bool reversed, float bahnPos)
	{
		// Don't despawn while player is crashed, instead we expand the road behind
		if (mPlayerCar == null || !mPlayerCar.HasCrashed)
			return true;

		AutobahnPart lastPart = LastActivePart;
		if (!reversed)
		{
			// LastActivePart should not be null here, but better check anyway
			if (lastPart == null)
				return true;

			return bahnPos > (lastPart.Start + lastPart.Length + mRoadExtraCrashed);
		}
		else
		{
			float firstPartStart;
			if (mDespawnQueue.Count > 0)
				firstPartStart = mDespawnQueue[0].Start;
			else if (mParts.Count > 0)
				firstPartStart = mParts[0].Start;
			else
				return true;

			return bahnPos < (firstPartStart - mRoadExtraCrashed);
		}
	}

	/// <summary>
	/// Sums collectable weights before the first roll. With an empty list the factor becomes
	/// infinity, but ChooseNextCollectable returns before using it.
	/// </summary>
	void Awake()
	{
		msInstance = this;

		if (msCarMeshParent == null)
		{
			var meshParent = new GameObject("CarMeshes");
			DontDestroyOnLoad(meshParent);
			msCarMeshParent = meshParent.transform;
		}

		mCollectableDistributionSum = 0f;
		for (int i = 0; i < collectables.Count; i++)
			mCollectableDistributionSum += collectables[i].distributionFact;
		mCollectableDistributionFact = 1f / mCollectableDistributionSum;
		ChooseNextCollectable();

		// Cache renderers because GetComponentsInChildren is very slow
		for (int i = 0; i < parkingSpaceObjects.Count; i++)
			mParkingSpaceRenderers.Add(parkingSpaceObjects[i].GetComponentsInChildren<Renderer>());
	}

	void OnDestroy()
	{
		if (msInstance == this)
			msInstance = null;
	}

	/// <summary>
	/// Roulette pick: weights are added in list order until the running sum reaches a uniform roll.
	/// Example: weights 2,1,1 give steps 0.5, 0.75, 1.0; a roll of 0.6 passes the first and stops
	/// on the second. If rounding leaves the sum below the roll, the index bound stops the loop on
	/// the last entry.
	/// </summary>
	void ChooseNextCollectable()
	{
		if (collectables.Count == 0)
			return;

		float roll = UnityEngine.Random.value;
		int idx = 0;
		float f = 0f;
		Collectable currentCollectable = null;

		do
		{
			currentCollectable = collectables[idx];
			f += currentCollectable.distributionFact * mCollectableDistributionFact;
			idx++;
		} while (f < roll && idx < collectables.Count);

		mNextCollectable = currentCollectable;
	}

	/// <summary>
	/// DoStart needs the pools in PoolManager, so it runs only when SpawnPools emits.
	/// </summary>
	void Start()
	{
		// Delay first step to give time for game data to load
		SpawnPools.Instance.Subscribe(_ => DoStart());
	}

	/// <summary>
	/// A player with no game time gets the tutorial. ExitTutorialMode runs here before the lanes
	/// exist, which is why it checks each lane for null. After setting up lanes, car weights and
	/// the start of the road, it completes OnReady exactly once.
	/// </summary>
	void DoStart()
	{
		if (PlayerData.Instance.GameTime.TotalValue == 0)
			tutorialMode = true;
		else
			ExitTutorialMode();

		if (doPerformanceTest)
			tutorialMode = false;

		mBahnPool = PoolManager.Pools["Bahn"];
		mVehiclesPool = PoolManager.Pools["Vehicles"];
		mCollectablesPool = PoolManager.Pools["Collectables"];
		mVegetationPool = PoolManager.Pools["Vegetation"];
		mDecorPool = PoolManager.Pools["Decor"];
		mShurikenPool = PoolManager.Pools["Shuriken"];

		for (int i = 0; i < mLanes.Length; i++)
		{
			// i=0..2 gives ids -3..-1 at speed -35, i=3..5 gives ids 1..3 at speed +35.
			int laneId = (i >= 3) ? 1 + (i - 3) : -3 + i;
			float laneSpeed = laneId <= 0 ? -35f : 35f;
			mLanes[i] = new Lane(laneId, laneSpeed);

			// Tutorial and performance test keep the positive lanes empty of traffic until
			// unblocked.
			if (tutorialMode || doPerformanceTest)
			{
				if (laneId > 0)
					mLanes[i].Blocked = true;
			}
		}

		mCarFactSum = 0f;
		mTruckFactSum = 0f;
		if (SingletonDataObject<GameDataManager>.Active != null &&
			SingletonDataObject<GameDataManager>.Active.Cars != null)
		{
			
			// Every prefab goes into one list, and its weight is added to the car or the truck
			// total.
			foreach (var car in SingletonDataObject<GameDataManager>.Active.Cars.GetPrefabs())
			{
				if (car.GetComponent<Truck>() != null)
					mTruckFactSum += car.carSpawnFact;
				else
					mCarFactSum += car.carSpawnFact;
				
				mCarsAndTrucks.Add(car);
			}
		}
		else
		{
			Debug.LogError("[Autobahn] GameDataManager instance missing or no CarsPrefabCollection set");
		}

		if (backgroundPlane != null)
			backgroundPlane.SetActive(true);

		// The parking space is laid from -240 to 0, so road distance 0 is its far end; world-tile
		// mode then overrides the pose with the tile's own.
		if (partParkingSpace != null)
		{
			mNextPartOffset = -240f;
			mNextPartPosition = new Vector3(0f, 0f, mNextPartOffset);
			AppendPart(partParkingSpace, 240f, 0f);
		}
		else
		{
			mNextPartOffset = 0;
			mNextPartPosition = Vector3.zero;
		}

		if (worldTileLoader != null && worldTileLoader.staticScene != null)
		{
			if (worldTileLoader.staticScene.rootObjects == null)
				worldTileLoader.staticScene.rootObjects = worldTileLoader.staticScene.scene.GetRootGameObjects();

			mWorldTiles = worldTileLoader.staticScene.rootObjects.Select(obj => obj.GetComponent<RoadSystem.WorldTile>()).Where(t => t != null).ToArray();

			mSelectedWorldTiles.Clear();

			var tile = CreateNextWorldTile();

			// Spawn all clusters at first tile
			tile.SpawnClusters(0, tile.WorldTile.numClusters - 1);

			// The returned length becomes a negative start offset, so the first tile's parts start
			// that far below zero.
			int straightLength = tile.GetStraightPartsFromBack(nextParts, (int) mRoadBehind, out mNextPartPosition, out mNextPartRotation);
			mNextPartOffset = -straightLength;

			// Append all left parts from first tile
			while (nextParts.Count > 0)
				AppendNextPart();

			// Create new tile and advance
			var nextTile = CreateNextWorldTile();
			nextTile.GetParts(nextParts);

			// The second tile's parts are appended until half of mRoadAhead is built; LateUpdate
			// grows the rest one part per frame.
			while (mNextPartOffset < (mRoadAhead * 0.5f))
				AppendNextPart();

		}
		else if (terrainPart != null)
		{
			terrainPart.GetParts(nextParts);

			mTerrainSeed = terrainPart.GetSeed(mTerrainPartRound++);

			var roadParts = new List<RoadSystem.RoadPartInfo>();
			terrainPart.GetParts(roadParts);
			// The terrain branch gets a road system built from the terrain's part list; the
			// world-tile and fallback branches leave it null.
			mRoadSystem = new RoadSystem.CircularRoadSystem(roadParts, 4);

			for (int i = 0; i < 6; i++)
				AppendNextPart();
		}
		else
		{
			Debug.LogError("World tile is missing");

			for (int i = 0; i < 10; i++)
				AppendPart(partBase, 15f, 0f);
		}

		mOnReady.OnNext(this);
		mOnReady.OnCompleted();
	}

	/// <summary>
	/// Extends the selection history up to the given index. Random mode draws freely; otherwise
	/// tiles cycle by count. A draw equal to the previous tile moves to the next index modulo the
	/// tile count, e.g. 3 tiles, previous 1, draw 1 becomes 2; with a single tile the choice stays
	/// the same.
	/// </summary>
	RoadSystem.WorldTile GetWorldTile(int index)
	{
		var numTiles = mWorldTiles.Length;

		while (mSelectedWorldTiles.Count() <= index)
		{
			int tile;
			if (randomizeWorldTiles)
				tile = UnityEngine.Random.Range(0, numTiles);
			else
				tile = mSelectedWorldTiles.Count % numTiles;

			// Don't spawn the same world tile twice in a row
			if (mSelectedWorldTiles.Count() > 0)
			{
				var prevTileIndex = mSelectedWorldTiles.Last();
				if (tile == prevTileIndex)
					tile = (tile + 1) % numTiles;
			}

			mSelectedWorldTiles.Add(tile);
		}

		var selectedIndex = mSelectedWorldTiles[index];

		return mWorldTiles[selectedIndex];
	}

	/// <summary>
	/// Each new instance is created with the previous one passed in and then becomes
	/// mLastWorldTile, so tiles are built in sequence.
	/// </summary>
	RoadSystem.WorldTileInstance CreateNextWorldTile()
	{
		var tile = GetWorldTile(mNextWorldTileIdx);

		++mNextWorldTileIdx;

		var instance = RoadSystem.WorldTilePool.Spawn();

		instance.Create(tile, mLastWorldTile, true);
		mLastWorldTile = instance;

		return instance;
	}

	/// <summary>
	/// Counts queued parts before the first curve or bridge. If the queue has none, the count goes
	/// on into the next tile's part list up to its first curve; bridges are not checked there. In
	/// terrain mode only the queue counts. Calling GetWorldTile here fixes the next tile choice
	/// early.
	/// </summary>
	int NumStraightsAhead()
	{
		int num = 0;
		for (LinkedListNode<AutobahnPartSpawnInfo> it = nextParts.First; it != null; ++num, it = it.Next)
		{
			var part = it.Value;

			if (part.curved || it.Value.bridge)
				return num;
		}

		if (mLastWorldTile != null)
		{
			var nextTile = GetWorldTile(mNextWorldTileIdx);
			var parts = nextTile.tileInfo.roadPartInfo;

			for (var i = 0; i < parts.Length; ++i)
			{
				var part = parts[i];
				if (part.curved)
					break;

				++num;
			}
		}

		return num;
	}

	/// <summary>
	/// True when the next part is a curve, or when nothing is queued and there is no world tile to
	/// look ahead in.
	/// </summary>
	bool IsNextPartCurvedOrUnknown()
	{
		if (nextParts.First != null)
			return nextParts.First.Value.curved;

		if (mLastWorldTile == null)
			return true;

		return NumStraightsAhead() == 0;
	}

	/// <summary>
	/// Fallback generator when neither tiles nor terrain exist. Open stretches run 15 open parts:
	/// coin sign is 0 for counters 4..10, flips side at 11, and a closing part follows at 15.
	/// Closed road rolls 0..99: below 5 a left curve, below 10 a right curve, below 13 with 10+
	/// parts since the last switch an opening, else a plain part.
	/// </summary>
	void AppendRandomPart()
	{
		if (mRoadOpen)
		{
			// Don't switch coins until after a certain number of straight parts
			if (mRoadTypeCounter >= 4)
			{
				if (mRoadTypeCounter < 11)
					mCoinLaneSign = 0;
				else if (mRoadTypeCounter == 11)
				{
					mCoinLaneSign = -mPrevCoinLaneSign;
					mPrevCoinLaneSign = mCoinLaneSign;
				}
			}

			if (mRoadTypeCounter < 15)
			{
				var obj = AppendPart(partOpen, 15f, 0f);
				obj.centerHeight = 0f;
				obj.isOpen = true;
				++mRoadTypeCounter;
			}
			else
			{
				var obj = AppendPart(partOpenToBase, 15f, 0f);
				obj.centerHeight = 0f;
				mRoadOpen = false;
				mRoadTypeCounter = 0;
			}
		}
		else
		{
			var roll = UnityEngine.Random.Range(0, 100);
			if (roll < 5)
			{
				AppendCurve(partCurve15, 74f, 6f, 180f, -15f);
				++mRoadTypeCounter;
			}
			else if (roll < 10)
			{
				AppendCurve(partCurve15, 74f, 6f, 180f, 15f);
				++mRoadTypeCounter;
			}
			else if (roll < 13 && mRoadTypeCounter >= 10)
			{
				// The open-to-base piece turned 180 degrees serves as the opening transition.
				var obj = AppendPart(partOpenToBase, 15f, 180f);
				obj.centerHeight = 0f;
				mRoadOpen = true;
				mRoadTypeCounter = 0;
			}
			else
			{
				AppendPart(partBase, 15f, 0f);
				++mRoadTypeCounter;
			}
		}
	}

	/// <summary>
	/// Appends exactly one part from the front of nextParts, refilling the queue from the next tile
	/// or terrain round when empty, or falls back to AppendRandomPart. Curves keep an open road
	/// only when an open curve prefab exists. Straights follow the open/closed state machine below,
	/// and plain closed parts may become bridges.
	/// </summary>
	void AppendNextPart()
	{
		// Terrain parts run out
		if (nextParts.Count == 0)
		{
			if (mLastWorldTile != null)
			{
				// Move onto next tile
				var nextTile = CreateNextWorldTile();
				nextTile.GetParts(nextParts);
			}
			else if (terrainPart != null)
			{
				terrainPart.MoveParts();
				terrainPart.GetParts(nextParts);
				mTerrainSeed = terrainPart.GetSeed(mTerrainPartRound++);
			}
			else
			{
				AppendRandomPart();
				return;
			}

			// A new source with no parts leaves this call without appending, so LateUpdate retries
			// next frame.
			if (nextParts.Count == 0)
				return;
		}

		AutobahnPartSpawnInfo nextPart = nextParts.First.Value;
		nextParts.RemoveFirst();

		if (mLastWorldTile != null)
			mLastWorldTile.SpawnClusters(mNextPartOffset + nextPart.length, 0);

		if (nextPart.curved)
		{
			if (mRoadOpen && partCurveOpen15 != null)
			{
				var obj = AppendCurve(partCurveOpen15, nextPart.length, nextPart.posExtra, nextPart.rot, nextPart.curveDegree);
				// An open curve counts as five open parts toward the stretch length, and it sets
				// the coin sign to 0.
				mRoadTypeCounter += 5;
				mCoinLaneSign = 0;
				obj.isOpen = true;
			}
			else
			{
				AppendCurve(partCurve15, nextPart.length, nextPart.posExtra, nextPart.rot, nextPart.curveDegree);
				++mRoadTypeCounter;
			}
		}
		else
		{
			var roadLength = openRoadLength;
			if (roadLength < 4)
				roadLength = 4;

			// Example: openRoadLength 15 gives switchCounter 4; coins stay at sign 0 for counters
			// 4..10, flip side at 11 (15-4), and the stretch closes at 15.
			var switchCounter = roadLength / 3 - 1;
			if (switchCounter < 1)
				switchCounter = 1;

			if (mRoadOpen)
			{
				// Don't switch coins until after a certain number of straight parts
				if (mRoadTypeCounter >= switchCounter) // enough open parts, we have to switch lanes now
				{
					if (mRoadTypeCounter < roadLength - switchCounter)
						mCoinLaneSign = 0;
					else if (mRoadTypeCounter == roadLength - switchCounter)
					{
						mCoinLaneSign = -mPrevCoinLaneSign;
						mPrevCoinLaneSign = mCoinLaneSign;
					}
				}

				// The stretch also closes early when the next part is a curve or unknown and no
				// open curve prefab exists.
				if (mRoadTypeCounter < roadLength && // we don't want to exceed the maximum road length
					(!IsNextPartCurvedOrUnknown() || partCurveOpen15 != null)) // only allow open lanes on curves if there is a special curve prefab
				{
					var obj = AppendPart(partOpen, 15f, 0f);
					obj.centerHeight = 0f;
					obj.isOpen = true;
					++mRoadTypeCounter;
				}
				else
				{
					// A stretch closing before the flip point still flips the side if the sign is
					// 0, so coins leave the middle.
					if (mCoinLaneSign == 0)
					{
						mCoinLaneSign = -mPrevCoinLaneSign;
						mPrevCoinLaneSign = mCoinLaneSign;
					}

					var obj = AppendPart(partOpenToBase, 15f, 0f);
					obj.centerHeight = 0f;
					mRoadOpen = false;
					mRoadTypeCounter = 0;
				}
			}
			else
			{
				int roll = UnityEngine.Random.Range(0, 100);
				// The queued flag stays set across parts until there are enough straights ahead,
				// the mode allows it, and the opening is placed.
				if (roll < roadOpenProbability && mRoadTypeCounter >= 10)
					mRoadOpeningQueued = true;

				// Can't add open road parts during collision mode
				if (mRoadOpeningQueued && (NumStraightsAhead() >= roadLength || (partCurveOpen15 != null && NumStraightsAhead() > 0))
					&& !mCollisionMode && !tutorialMode)
				{
					mRoadOpeningQueued = false;
					if (partBaseToOpen != null)
					{
						var obj = AppendPart(partBaseToOpen, 15f, 0f);
						obj.centerHeight = 0f;
					}
					else
					{
						var obj = AppendPart(partOpenToBase, 15f, 180f);
						obj.centerHeight = 0f;
					}

					mRoadOpen = true;
					mRoadTypeCounter = 0;
				}
				else
				{
					// Bridge groups select bits of the terrain seed. Example: seed 5 (binary 101)
					// with group 2 reads bit 1, so a bridge is placed; group 1 reads 0, so a plain
					// part.
					if (nextPart.bridge && nextPart.bridgeGroup >= 0 && ((mTerrainSeed >> nextPart.bridgeGroup) & 1) != 0)
					{
						var obj = AppendPart(partBridge, 15f, 0f);
						obj.isBridge = true;
					}
					else
						AppendPart(partBase, 15f, 0f);

					++mRoadTypeCounter;
				}
			}
		}
	}

	/// <summary>
	/// Ids 1..3 map to indices 3..5 (id+2) and ids -3..-1 to 0..2 (id+3); 0 and anything outside
	/// -3..3 give null.
	/// </summary>
	public Lane GetLane(int laneId)
	{
		if (laneId < -3 || laneId == 0 || laneId > 3)
			return null;

		return laneId >= 0 ? mLanes[laneId + 2] : mLanes[laneId + 3];
	}

	/// <summary>
	/// Repeats the tutorial check for the player's own start. Outside tutorial and test the lane is
	/// unblocked only after Init, so queued traffic is not released onto the lane before the player
	/// is on it. In tutorial or test the speed is saved instead.
	/// </summary>
	public void InitPlayerCar(GameObject playerCar, float bahnPos, int lane)
	{
		if (PlayerData.Instance.GameTime.TotalValue == 0)
			tutorialMode = true;
		else
			ExitTutorialMode();

		var c = playerCar.GetComponent<Car>();
		mPlayerCar = c;
		c.Init(this, null, bahnPos, lane, c.speed, false);

		// Unblock lane last so that other Cars don't collide with it
		if (!tutorialMode && !doPerformanceTest)
			UnblockLane(lane);
		else
			savedSpeed = mPlayerCar.speed;

		// From here on CanDespawn uses no extra margin past the road ends.
		mRoadExtraCrashed = 0f;
	}

	public Car CreateCarFromQueueElement(SpawnQueue.Element e, Lane l)
	{
		// Spawn counters only grow once a player exists; LateUpdate compares them between adjacent
		// lanes to keep traffic balanced.
		if (mPlayerCar != null)
			l.SpawnCounter += 1;

		// Queue positions are relative to the lane's moving offset; adding it gives the road
		// distance.
		return CreateCar(e.prefab, e.pos + l.LaneOffset, l.LaneId);
	}

	/// <summary>
	/// Retired parts wait in a queue of at most mDespawnQueueMax. On overflow the oldest is fully
	/// released: a negative start means it lay on the initial stretch, so the parking space
	/// renderers are hidden; its object goes back to the pool, the back stretched piece moves to
	/// the next part's start, and the link to it is cut.
	/// </summary>
	void DespawnPart(AutobahnPart t)
	{
		if (t == null)
			return;

		// Stop the despawn queue from growing too large, lag spikes from Destroy are terrible
		if (mDespawnQueue.Count >= mDespawnQueueMax)
		{
			var removed = mDespawnQueue[0];
			if (removed.Start < 0.0f)
				RemoveParkingSpace();
			
			mDespawnQueue.RemoveAt(0);
			if (removed.Object != null)
				mBahnPool.Despawn(removed.Object.transform);
			removed.Despawn();

			UpdateStretchedPartBack(removed.Next);
			if (removed.Next != null)
				removed.Next.Prev = null;
			mAutobahnPartPool.Despawn(removed);
		}

		mDespawnQueue.Add(t);
	}

	void RemoveParkingSpace()
	{
		for (int i = 0; i < mParkingSpaceRenderers.Count; i++)
			foreach (var renderer in mParkingSpaceRenderers[i])
				renderer.enabled = false;
	}

	/// <summary>
	/// Each lane appends its cars to the shared list and returns the new count. All lanes are
	/// walked before any car updates. Slots are nulled after use, so the list holds no references
	/// between steps.
	/// </summary>
	void UpdateCars()
	{
		var delta = Time.fixedDeltaTime;
		int carCount = 0;
		for (int i = 0; i < mLanes.Length; i++)
			carCount = mLanes[i].UpdateCars(delta, mCarList, carCount);

		for (int c = 0; c < carCount; c++)
		{
			var car = mCarList[c];
			mCarList[c] = null;
			if (car != null)
				car.DoUpdate(delta);
		}
	}

	void FixedUpdate()
	{
		UpdateCars();
	}

	/// <summary>
	/// With no parts, start 1 stays above end 0, so labels are skipped.
	/// </summary>
	void Update()
	{
		if (tutorialMode)
			UpdateTutorialMode();

		float minPartStart = 1f;
		float maxPartEnd = 0f;
		if (mParts.Count > 0)
		{
			minPartStart = mParts[0].Start;
			maxPartEnd = mParts[mParts.Count - 1].Start + mParts[mParts.Count - 1].Length;
		}

		var obstacleFreeDistance = 27f;

		var bpScored = 0.0f;
		var bp = 0.0f;

		var car = mPlayerCar;
		if (car != null && car.AutobahnPart != null)
		{
			bpScored = car.ScoredBahnPosition;
			float relX;
			bp = car.AutobahnPart.GetBahnPosition(car.transform.position, out relX);
		}

		if (minPartStart < maxPartEnd)
		{
			for (int i = 0; i < mLabels.Count; i++)
			{
				var label = mLabels[i];
				float playerDistance = bpScored;
				if (label.Sticked)
					playerDistance = bp + obstacleFreeDistance * Mathf.Min(label.StickyTime * 4f, 1f);
				
				if (label.StickToPlayer && car != null && playerDistance > label.Position)
					label.Update(GetPart(playerDistance), playerDistance);

				// Labels outside the live road are despawned, and ones inside are spawned once.
				if (label.Position < minPartStart || label.Position > maxPartEnd)
					label.Despawn();
				else if (!label.Spawned)
					label.Spawn(GetPart(label.Position), infoTextPrefab);
			}
		}
	}

	/// <summary>
	/// Per frame: tunes traffic spacing and honks, moves lane offsets, follows the player with
	/// camera and background, retires and appends road, fills lane spawn queues and spawns cars and
	/// queued collectables within the live range.
	/// </summary>
	void LateUpdate()
	{
		// Update lanes
		var playerSpeed = 0.0f;

		var car = mPlayerCar;
		if (car != null)
		{
			// Make audio distance more dynamic
			trafficDistanceFact -= trafficDistanceFactLossPerMinute * Time.deltaTime / 60f;
			if (trafficDistanceFact <= 1f)
				trafficDistanceFact = 1f;

			playerSpeed = car.speed;

			// Make audio distance more dynamic
			if (car.HasCrashed)
				trafficDistanceFact = 3f;

			// Add honking for fast approaching cars from behind or nearby
			if (car.Lane < 0)
			{
				mTimeForHonks += Time.deltaTime;
				// Between the min and max times, each frame has a 20 percent chance to honk; past
				// the max it always tries. Only the next car in the player's negative lane honks,
				// and the timer resets only if such a car exists.
				if (mTimeForHonks > minTimeBetweenHonks)
				{
					if (mTimeForHonks > maxTimeBetweenHonks || UnityEngine.Random.Range(0f, 1f) > 0.8f)
					{
						var lane = GetLane(car.Lane);
						if (lane != null)
						{
							var c = lane.GetNextCar(car.BahnPosition);
							if (c != null)
							{
								c.Honk();
								mTimeForHonks = 0f;
							}
						}
					}
				}
			}
		}

		for (var i = 0; i < mLanes.Length; ++i)
		{
			var l = mLanes[i];

			// Lane offsets advance with lane speed, so queue elements stored relative to them move
			// with traffic without being touched.
			l.LaneOffset += Time.deltaTime * l.LaneSpeed;
		}

		var playerBpos = 0.0f;
		if (car != null)
		{
			playerBpos = car.BahnPosition;
			car.UpdateCamera(cameraObj, curvedWorldPivot);
		}
		else if (autobahnCamera != null)
		{
			playerBpos = autobahnCamera.bahnPosition;
		}

		if (car != null && backgroundPlane != null)
		{
			var pos = car.transform.position;
			// Snaps to a 40-unit grid using floor, e.g. x 87 becomes 80 and x -5 becomes -40, so
			// the plane jumps in steps instead of following smoothly.
			var x = (Mathf.Floor(pos.x / 40f) * 40f);
			var z = (Mathf.Floor(pos.z / 40f) * 40f);
			backgroundPlane.transform.position = new Vector3(x, backgroundPlane.transform.position.y, z);
		}

		// At least one part is always kept, and a part goes only once its end is more than
		// mRoadBehind behind the player.
		while (mParts.Count > 1 && (mParts[0].Start + mParts[0].Length) < (playerBpos - mRoadBehind))
		{
			var t = mParts[0];
			mParts.RemoveAt(0);
			t.Removed = true;
			DespawnPart(t);
		}

		// At most one part is appended per frame.
		if (mNextPartOffset < (playerBpos + mRoadAhead))
			AppendNextPart();

		// Spawn new Cars at the far end of our lanes
		var minSpawnDist = 1f;
		var maxDespawnDist = 0f;
		var maxSpawnDist = 0f;
		if (mParts.Count > 0)
		{
			minSpawnDist = mParts[0].Start;
			// Cars may spawn from the first part's start up to 10 before the last part's start;
			// ahead-lane cars with negative speed use the middle of the last part as their limit.
			maxDespawnDist = mParts[mParts.Count - 1].Start - mRoadAheadSpawnBuffer;
			maxSpawnDist = mParts[mParts.Count - 1].Start + mParts[mParts.Count - 1].Length * 0.5f;
		}
		if (minSpawnDist < maxDespawnDist)
		{
			// Are we in crash mode?
			if (car != null && car.HasCrashed && car.AutobahnPart != null)
			{
				// Hack: if we are facing back, we want cars to appear at the back instead of front, in some cases
				var playerDir = GameCamera.mainCameraTransform.TransformDirection(Vector3.forward);
				playerDir.y = 0f;
				playerDir.Normalize();

				var carDir = car.AutobahnPart.GetCarDirection(car.BahnPosition);
				var dot = Vector3.Dot(playerDir, carDir);

				// Spawn as if we were at max despawn area
				if (dot < 0f && mDespawnQueue.Count > 0)
				{
					minSpawnDist -= mRoadAhead + mRoadExtraCrashed;
				}
				else
				{
					// Extend spawning area
					maxDespawnDist += mRoadExtraCrashed;
					maxSpawnDist += mRoadExtraCrashed;
				}
			}

			// Lanes faster than the player fill from behind at the near limit; others fill from
			// ahead at a far limit. Switching clears the queue not in use, and progressDir is +1
			// or -1 to match.
			for (var i = 5; i >= 0; --i)
			{
				var l = mLanes[i];

				SpawnQueue queue;

				var limit = 0.0f; // "finish line"

				var progressDir = 1.0f;

				float spawnPos;
				if (l.LaneSpeed > playerSpeed)
				{
					queue = l.QueueBehind;
					l.QueueAhead.Clear();

					limit = minSpawnDist;
					progressDir = 1f;

					spawnPos = (mPlayerCar == null ? maxDespawnDist : limit) - l.LaneOffset;
				}
				else
				{
					queue = l.QueueAhead;
					l.QueueBehind.Clear();

					limit = maxDespawnDist;
					if (l.LaneSpeed < 0.0f)
						limit = maxSpawnDist;

					progressDir = -1f;

					spawnPos = (mPlayerCar == null ? minSpawnDist : limit) - l.LaneOffset;
				}

				var maxLaneSpawnCounterOffset = 2;

				var distFact = 1f;
				// Negative lanes (indices 0..2) use at least triple spacing; all lanes use at
				// least trafficDistanceFact.
				if (i < 3)
					distFact = 3f;
				
				distFact = Mathf.Max(trafficDistanceFact, distFact);

				var baseDist = 75f * distFact;

				bool repeat;
				do
				{
					repeat = false;

					if (!queue.Empty)
					{
						var e = queue.First;

						// An element spawns only once its leading edge, plus the lane offset, has
						// passed the limit in the direction of travel.
						if (progressDir * (e.pos + l.LaneOffset - e.length * 0.5f * progressDir) > progressDir * limit)
						{
							spawnPos = (e.pos - e.length * 0.5f * progressDir);

							var spawnBlock = l.Blocked;
							// On a crashed lane spawning goes on while CrashCounter stays
							// positive, then blocks once it is used up.
							if (!spawnBlock && l.Crashed)
								spawnBlock = l.CrashCounter-- <= 0;

							var spawnBlockCollision = false;
							// Collision mode drops elements on the blocked side; side 0 drops them
							// on both sides.
							if (mCollisionMode)
							{
								if (l.LaneId < 0 && mCollisionSide <= 0)
									spawnBlockCollision = true;
								if (l.LaneId > 0 && mCollisionSide >= 0)
									spawnBlockCollision = true;
							}
							else
							{
								// Prevent Cars spawning on top of another when a close-by Car was spawned in an adjecent
								// lane shortly before

								var interestPos = e.pos + l.LaneOffset;
								var interestHalf = baseDist + e.length;

								var adjacentLaneA = GetLane(l.LaneId - 1);
								var adjacentLaneB = GetLane(l.LaneId + 1);

								if (mPlayerCar == null || !mPlayerCar.HasCrashed)
								{
									if (adjacentLaneA != null)
										spawnBlockCollision |= l.SpawnCounter > (adjacentLaneA.SpawnCounter + maxLaneSpawnCounterOffset);
									if (adjacentLaneB != null)
										spawnBlockCollision |= l.SpawnCounter > (adjacentLaneB.SpawnCounter + maxLaneSpawnCounterOffset);

									// Prevent spawn blocking traffic
									if (!spawnBlock)
									{
										if (mPlayerCar == null)
										{
											spawnBlock = (adjacentLaneA != null && adjacentLaneA.HasCarInRange(interestPos - interestHalf * 0.5f, interestPos + interestHalf * 0.5f))
												|| (adjacentLaneB != null && adjacentLaneB.HasCarInRange(interestPos - interestHalf * 0.5f, interestPos + interestHalf * 0.5f));
										}
										else
										{
											// The other two lanes of the same direction group,
											// e.g. i=4 gives 3 and 5, i=3 gives 5 and 4.
											var nearA = (i / 3) * 3 + ((i + 3 - 1) % 3);
											var nearB = (i / 3) * 3 + ((i + 3 + 1) % 3);
											var nearLaneA = mLanes[nearA];
											var nearLaneB = mLanes[nearB];

											// This reduces to interestHalf times 0.375 for a lane
											// one away and 0.75 for one two away. The element
											// waits only if both lanes have a car in range, so one
											// lane always stays open.
											var nearHalfA = interestHalf * 0.5f * (1f + (0.75f * Mathf.Abs(i - nearA) - 1f));
											var nearHalfB = interestHalf * 0.5f * (1f + (0.75f * Mathf.Abs(i - nearB) - 1f));

											spawnBlock = nearLaneA.HasCarInRange(interestPos - nearHalfA, interestPos + nearHalfA)
												&& nearLaneB.HasCarInRange(interestPos - nearHalfB, interestPos + nearHalfB);
										}
									}
								}
							}

							if (!spawnBlock && !spawnBlockCollision)
							{
								CreateCarFromQueueElement(e, l);
								queue.RemoveFirst();
								repeat = true;
							}
							else if (spawnBlockCollision)
							{
								queue.RemoveFirst();
							}
							else
							{
								// A delayed element is parked at the limit and checked again next
								// frame.
								e.pos = limit - l.LaneOffset;
							}
						}
					}

					if (queue.Empty)
					{
						// Add some randomness to the distance of cars
						var offRand = UnityEngine.Random.Range(0f, 2f);
						// New elements go 15 to 65 units times distFact beyond the last spawn
						// point, against the direction of travel.
						var nextPos = spawnPos - 15f * progressDir * distFact - offRand * 25f * progressDir * distFact;

						var overwrite = overwriteCar;

						if (overwrite == null)
						{
							var factSum = mCarFactSum;

							// Limit trucks to some lanes far off
							if ((i != 2) && (i != 3) && ((i != 5) || (nextPos >= 0f)))
								factSum += mTruckFactSum;

							var roll = UnityEngine.Random.value * factSum;

							// select matching prefab
							var f = 0f;

							// Cumulative walk: each prefab is taken before its weight is added, so
							// a roll of 0 picks the first and the walk stops once the running sum
							// exceeds the roll.
							for (int cid = 0; cid < mCarsAndTrucks.Count; ++cid)
							{
								if (roll < f)
									break;

								overwrite = mCarsAndTrucks[cid];
								f += overwrite.carSpawnFact;
							}
						}

						if (overwrite != null)
						{
							var len = overwrite.length;

							// Choose one randomly
							var el = SpawnQueue.Element.Spawn();
							el.Init(nextPos, len, overwrite, UnityEngine.Random.Range(0, SemiRandom.MaxSeed));
							queue.AddFirst(el);
							repeat = true;
						}
					}
				} while (repeat);
			}

			// Collectables whose distance is below the far limit are dequeued and placed; one
			// whose part is missing is dropped.
			while (!mCollectableSpawnQueue.IsEmpty && mCollectableSpawnQueue.Peek().Key < maxDespawnDist)
			{
				var kv = mCollectableSpawnQueue.Peek();
				var progress = kv.Key;
				var c = mCollectableSpawnQueue.DequeueValue();
				var p = GetPart(progress);
				if (p != null)
					p.SpawnCollectable(c.prefab, progress, c.lane);
			}
		}
	}

	/// <summary>
	/// Editor parts are plain instances under this object, named Road000, Road001 and so on in
	/// creation order.
	/// </summary>
	GameObject AppendEditorObject(Transform baseObj, Vector3 pos, Quaternion rot)
	{
		var t = Instantiate(baseObj.gameObject, pos, rot);
		t.transform.parent = this.transform;
		t.name = "Road" + mChildObjectId.ToString("D3");
		mChildObjectId++;
		return t;
	}

	/// <summary>
	/// Same geometry as AppendPart: the mesh center sits half a length ahead and takes the extra
	/// yaw, while the running pose moves a full length along the old yaw.
	/// </summary>
	AutobahnPartInfo AppendEditorPart(Transform baseObj, float len, float rot)
	{
		var nextPartPosition = mNextPartPosition;
		var nextPartRotation = Quaternion.Euler(0f, mNextPartRotation, 0f);
		var prevRot = nextPartRotation;

		nextPartPosition += nextPartRotation * new Vector3(0f, 0f, len * 0.5f);

		nextPartRotation = Quaternion.Euler(0f, rot, 0f) * nextPartRotation;

		var obj = AppendEditorObject(baseObj, nextPartPosition, nextPartRotation);

		mNextPartOffset += len;
		mNextPartPosition += prevRot * new Vector3(0f, 0f, len);

		return obj.GetComponent<AutobahnPartInfo>();
	}

	AutobahnPartInfo AppendEditorCurve(Transform baseObj, float len, float posExtra, float rot, float curveDegree)
	{
		var nextPartPosition = mNextPartPosition;
		var nextPartRotation = Quaternion.Euler(0f, mNextPartRotation, 0f);
		var prevRot = nextPartRotation;

		nextPartPosition += nextPartRotation * new Vector3(0f, 0f, (len + posExtra) * 0.5f);

		nextPartRotation = Quaternion.Euler(0f, rot, 0f) * nextPartRotation;

		var obj = AppendEditorObject(baseObj, nextPartPosition, nextPartRotation);
		if (curveDegree < 0f)
			obj.transform.localScale = new Vector3(-1f, 1f, 1f);
		else
			obj.transform.localScale = Vector3.one;

		obj.GetComponent<AutobahnPartInfo>().curveDegree = curveDegree;

		// This is the arc radius len / angle in radians. Example: len 74, 15 degrees gives about
		// 282.7, moving the end about 9.6 sideways and 73.2 forward. A negative angle gives a
		// negative radius, which mirrors the sideways shift.
		var baseFact = 2f / Mathf.PI / curveDegree * 90f * len;

		mNextPartOffset += len;
		mNextPartPosition += prevRot * new Vector3((1f - Mathf.Cos(curveDegree * Mathf.Deg2Rad)) * baseFact, 0, Mathf.Sin(curveDegree * Mathf.Deg2Rad) * baseFact);
		mNextPartRotation += curveDegree;

		return obj.GetComponent<AutobahnPartInfo>();
	}

	/// <summary>
	/// Destroys existing children, then rolls parts like AppendRandomPart until at least 16 exist,
	/// the road is closed, and the net turn is a multiple of 90 degrees (six 15-degree curves). An
	/// empty RoadZZZ marks the end pose, then the pose is reset.
	/// </summary>
	public void BuildEditorRoad()
	{
		int numParts = 0;
		int maxParts = 16;
		int roadDrift = 0; // >0 means to right
		mChildObjectId = 0;

		mNextPartPosition = Vector3.zero;
		mNextPartRotation = 0f;
		bool isOpen = false;
		int consecutiveStraights = 0;
		List<GameObject> children = new List<GameObject>();
		foreach (Transform child in transform) 
		{
			children.Add(child.gameObject);
		}
		children.ForEach(child => DestroyObject(child.gameObject));

		while (numParts < maxParts || Mathf.Abs(roadDrift) % 6 != 0 || isOpen)
		{
			if (isOpen)
			{
				if (consecutiveStraights < 15)
				{
					AppendEditorPart(partOpen, 15f, 0f);
					++consecutiveStraights;
				}
				else
				{
					AppendEditorPart(partOpenToBase, 15f, 0f);
					isOpen = false;
					consecutiveStraights = 0;
				}
			}
			else
			{
				var roll = UnityEngine.Random.Range(0, 100);
				if (roll < 5)
				{
					AppendEditorCurve(partCurve15, 74f, 6f, 180f, -15f);
					--roadDrift;
					++consecutiveStraights;
				}
				else if (roll < 10)
				{
					AppendEditorCurve(partCurve15, 74f, 6f, 180f, 15f);
					++roadDrift;
					++consecutiveStraights;
				}
				else if (roll < 13 && consecutiveStraights >= 10)
				{
					AppendEditorPart(partOpenToBase, 15f, 180f);
					isOpen = true;
					consecutiveStraights = 0;
				}
				else
				{
					AppendEditorPart(partBase, 15f, 0f);
					++consecutiveStraights;
				}
			}

			++numParts;
		}
		var t = new GameObject();
		t.name = "RoadZZZ";
		t.transform.parent = this.transform;
		t.transform.position = mNextPartPosition;

		mNextPartPosition = Vector3.zero;
		mNextPartRotation = 0f;
	}

	/// <summary>
	/// Binary search over the sorted live parts. On a miss while crashed, a search ending with high
	/// -1 means pos is before the first part, so the walk follows Prev links into retired parts;
	/// any other miss lies past the end and gets the stretched dummy part.
	/// </summary>
	public AutobahnPart GetPart(float pos)
	{
		var low = 0;
		var high = mParts.Count - 1;
		while (high >= low)
		{
			var pivot = low + ((high - low) / 2);

			AutobahnPart p = mParts[pivot];

			if (pos < p.Start)
			{
				high = pivot - 1;
			}
			else if (pos >= (p.Start + p.Length))
			{
				low = pivot + 1;
			}
			else
			{
				return p;
			}
		}

		// Fake a part if we're crashed because cars aren't stopped by crash mode until they are despawned
		// Workaround to lazy design
		if (mParts.Count > 0 && mPlayerCar != null && mPlayerCar.HasCrashed)
		{
			if (high != -1)
				return mStretchedPartInfo;

			var front = mParts[0];
			while (pos < front.Start && front.Prev != null)
				front = front.Prev;
			return front;
		}

		return null;
	}

	/// <summary>
	/// Walks Prev and Next links from the hint; running off a link end falls back to the binary
	/// search.
	/// </summary>
	public AutobahnPart GetPart(float pos, AutobahnPart cur)
	{
		if (cur == null)
			return GetPart(pos);

		if (pos < cur.Start)
		{
			return GetPart(pos, cur.Prev);
		}
		else if (pos >= (cur.Start + cur.Length))
		{
			return GetPart(pos, cur.Next);
		}
		else
		{
			return cur;
		}
	}

	public Vector3 GetAbsolutePosition(Vector2 bahnPos)
	{
		AutobahnPart part = GetPart(bahnPos.y);
		if (part == null)
			return Vector3.zero;
		else
			return part.GetAbsolutePosition(bahnPos);
	}

	/// <summary>
	/// The piece is created once, then only moved. Each call swaps the dummy part info for a fresh
	/// pool entry starting at prev's end, 100000 long and linked back to prev.
	/// </summary>
	void MoveStretchedPartTo(AutobahnPart prev, Vector3 pos, Quaternion rot)
	{
		if (mStretchedPart == null)
		{
			if (partBaseStretched == null)
				return;
			mStretchedPart = Instantiate(partBaseStretched.gameObject, pos, rot).transform;
		}
		else
		{
			mStretchedPart.position = pos;
			mStretchedPart.rotation = rot;
		}

		mAutobahnPartPool.Despawn(mStretchedPartInfo);
		mStretchedPartInfo = mAutobahnPartPool.Spawn();

		mStretchedPartInfo.Init(prev.Id + 1, prev.Start + prev.Length, 100000, pos, rot, mStretchedPart.gameObject);
		mStretchedPartInfo.dummy = true;
		mStretchedPartInfo.Prev = prev;
	}

	/// <summary>
	/// Placed at the given part's start and turned 180 degrees so it extends backward.
	/// </summary>
	void UpdateStretchedPartBack(AutobahnPart nextPart)
	{
		var pos = nextPart.StartPos;
		var rot = Quaternion.Euler(0f, 180f, 0f) * nextPart.Rotation;

		if (mStretchedPartBack == null)
		{
			if (partBaseStretched == null)
				return;
			mStretchedPartBack = Instantiate(partBaseStretched.gameObject, pos, rot).transform;
		}
		else
		{
			mStretchedPartBack.position = pos;
			mStretchedPartBack.rotation = rot;
		}
	}

	/// <summary>
	/// Places the mesh at the part's center with the extra yaw, registers a pooled part at the
	/// current offset and pose, links it after the last part, advances the offset and position by
	/// len, moves the front stretched piece, and places coins. A bridge before this part gets its
	/// ends set only now, since its neighbour was unknown before.
	/// </summary>
	AutobahnPart AppendPart(Transform baseObj, float len, float rot)
	{
		var nextPartPosition = mNextPartPosition;
		var nextPartRotation = Quaternion.Euler(0f, mNextPartRotation, 0f);
		var prevRot = nextPartRotation;

		nextPartPosition += nextPartRotation * new Vector3(0f, 0f, len * 0.5f);

		nextPartRotation = Quaternion.Euler(0f, rot, 0f) * nextPartRotation;

		var obj = mBahnPool.Spawn(baseObj, nextPartPosition, nextPartRotation).gameObject;

		var b = mAutobahnPartPool.Spawn();
		b.Init(mNextPartId++, mNextPartOffset, len, mNextPartPosition, prevRot, obj);
		if (mParts.Count > 0)
		{
			b.Prev = mParts[mParts.Count - 1];
			b.Prev.Next = b;
		}

		mParts.Add(b);

		mNextPartOffset += len;
		mNextPartPosition += prevRot * new Vector3(0f, 0f, len);

		MoveStretchedPartTo(b, mNextPartPosition, Quaternion.Euler(0f, mNextPartRotation, 0f));

		SpawnCollectables(b);

		// Check for bridge part scaling for late created bridges parts
		if (b.Prev != null && b.Prev.isBridge)
		{
			var prev = b.Prev;
			var bridgePart = prev.Object.GetComponent<BridgePart>();
			if (bridgePart != null)
			{
				var prevPrevIsBridge = prev.Prev != null && prev.Prev.isBridge;
				var nextIsBridge = obj.GetComponent<BridgePart>() != null;

				bridgePart.SetTransition(prevPrevIsBridge, nextIsBridge);
			}
		}

		return b;
	}

	/// <summary>
	/// Solves s = v t + a t squared / 2 for t. Example: s 100, v 20, a 4 gives (sqrt(1200) - 20) /
	/// 4, about 3.66; near-zero acceleration uses s / v.
	/// </summary>
	private static float GetTimeForDistance(float s, float v, float a)
	{
		if (a > Mathf.Epsilon)
			return (Mathf.Sqrt(2f * a * s + v * v) - v) / a;

		return s / v;
	}

	/// <summary>
	/// Puts coin slots every 15 units up to the new part's end. A negative draw repeats the
	/// previous lane, and lane 0 leaves the slot empty. On the positive side, the player's arrival
	/// time sets where lane cars will be, and a car there blocks the coin. Tutorial phases override
	/// lane and blocking. Truck players may also get one cone near a coin.
	/// </summary>
	private void SpawnCollectables(AutobahnPart newPart)
	{
		if (!spawnCollectables)
		{
			Debug.Log("spawnCollectables is false");
			return;
		}
		var playerTruck = mPlayerCar != null && mPlayerCar.GetComponent<IceTruck>() != null;
		var newPartEnd = newPart.Start + newPart.Length;
		while (mNextCoin < newPartEnd)
		{
			// Occasionally position next coin on a keep lane
			var interval = mCoinLaneSign == -1 && mLastCoinLane != 0 ? -10 : -5;
			var l = UnityEngine.Random.Range(interval, 4);
			if (l < 0)
				l = mLastCoinLane;

			if (l > 0)
			{
				// Delay creation of car on switched Lane test
				var blockCoin = false;
				if (l * mCoinLaneSign > 0 && mPlayerCar != null)
				{
					var cl = GetLane(l * mCoinLaneSign);

					var pdist = mNextCoin - mPlayerCar.BahnPosition;
					var pspeed = mPlayerCar.speed;
					var pacc = mPlayerCar.acceleration;
					// s = v * t + 0.5 * a * t^2
					// -0.5 * a * t^2 - v * t + s = 0
					// t = (-v +- sqrt (v^2 - 2*a*s)) / a
					var t = GetTimeForDistance(pdist, pspeed, pacc);

					// Cars move at lane speed, so the car now at coin minus speed times t reaches
					// the coin slot when the player does.
					var po = mNextCoin - cl.LaneSpeed * t;
					var spawnBounds = mNextCollectable.length * 0.5f;

					blockCoin = cl.HasCarInRange(po - spawnBounds, po + spawnBounds);

				}
				else if (mPlayerCar == null)
				{
					blockCoin = true;
				}

				if (mCollisionMode)
					blockCoin = true;

				if (tutorialMode)
				{
					// Coins on right Lane
					if (mTutorialModeCoinsSpawned < ksTutorialModeCoinsRightLane)
					{
						blockCoin = false;
						l = 3;
						mTutorialModeCoinsSpawned++;
					}
					else if (mTutorialModePhase == Autobahn.TutorialModePhase.Initial)
					{
						blockCoin = false;
						l = 2;
					}

					if (mTutorialModePhase == Autobahn.TutorialModePhase.ChangedLane)
					{
						blockCoin = false;
						l = 3;
					}
				}

				if (!blockCoin)
				{
					var part = GetPart(mNextCoin, newPart);
					part.SpawnCollectable(mNextCollectable, mNextCoin, GetLane(l * mCoinLaneSign));
					ChooseNextCollectable();

					// Spawn up to one cone within lane
					if (playerTruck && mNextCone < newPartEnd && Mathf.Abs(mNextCone - mNextCoin) <= 10f)
					{
						// Range(0,3) yields 0, 1 or 2 before the sign is applied; the next cone
						// then waits at least 300 units.
						part.SpawnCone(mNextCone, GetLane(UnityEngine.Random.Range(0, 3) * mCoinLaneSign), conePrefab);
						mNextCone += 300f;
					}
				}
				else
					mNextCone += 15f;
			}
			else
				mNextCone += 15f;
			mLastCoinLane = l;
			mNextCoin += 15f;
		}
	}

	/// <summary>
	/// Does nothing if already off. Unblocks the positive lanes, hides the tooltip arrow, and sets
	/// the multiplier reducer to the current scored distance.
	/// </summary>
	private void ExitTutorialMode()
	{
		if (!tutorialMode)
			return;

		tutorialMode = false;

		// Unblock all lanes (before DoStart has made them, they are made unblocked)
		for (int i = 3; i < mLanes.Length; i++)
			if (mLanes[i] != null)
				mLanes[i].Blocked = false;

		// Hide tooltips
		if (Tooltip.Instance != null)
			Tooltip.Instance.HideTooltiparrow();

		// Update player multiplicator reducer
		if (mPlayerCar != null)
			mPlayerCar.playerCar.MultiplicatorReducer = mPlayerCar.ScoredBahnPosition;
	}

	/// <summary>
	/// Holds the player at initial speed. In the initial phase the arrow shows while on lane 3, and
	/// leaving it moves to the changed-lane phase; leaving lane 2 then ends the tutorial.
	/// </summary>
	private void UpdateTutorialMode()
	{
		if (mPlayerCar != null)
		{
			mPlayerCar.speed = mPlayerCar.initialSpeed;
			mPlayerCar.playerCar.MultiplicatorReducer = mPlayerCar.ScoredBahnPosition;
		}

		if (mTutorialModePhase == Autobahn.TutorialModePhase.Initial)
		{
			// Switch direction
			if (mPlayerCar != null)
			{
				if (mPlayerCar.Lane == 3)
				{
					if (Tooltip.Instance != null && Tooltip.Instance.switchLaneArrow != null)
						Tooltip.Instance.switchLaneArrow.gameObject.SetActive(true);
				}
				else
				{
					mTutorialModePhase = Autobahn.TutorialModePhase.ChangedLane;

					if (Tooltip.Instance != null && Tooltip.Instance.switchLaneArrow != null)
						Tooltip.Instance.SwitchDirection();
				}
			}
		}
		else if (mTutorialModePhase == Autobahn.TutorialModePhase.ChangedLane)
		{
			if (mPlayerCar != null && mPlayerCar.Lane != 2)
				ExitTutorialMode();
		}
	}

	/// <summary>
	/// Returns null when traffic is off, or after mMaxCarsAfterCrash cars once crashed. Without a
	/// covering part the car is placed at the fallback spawn point. The car registers in its lane,
	/// clears coins where it will meet the player on negative lanes, and may carry a friend's
	/// avatar.
	/// </summary>
	public Car CreateCar(Car carType, float pos, int lane)
	{
		if (!spawnTraffic)
			return null;

		// Prevent new cars after crash for some time
		if (mPlayerCar != null && mPlayerCar.HasCrashed)
		{
			if (++mCarsAfterCrash > mMaxCarsAfterCrash)
				return null;
		}

		var reversedLane = lane < 0;

		var part = GetPart(pos);

		var objPos = objectSpawnPos;
		var objRot = Quaternion.identity;
		if (part != null)
		{
			var vpos = pos;
			var vpart = part;

			// Fix front pos of trucks at ends
			var truck = carType.GetComponent<Truck>();
			if (truck != null)
			{
				var handSign = reversedLane ? -1f : 1f;
				// A truck's reference point is moved half its hanger length forward along its
				// travel direction.
				vpos += truck.hangerLength * 0.5f * handSign;

				vpart = GetPart(vpos, part);
				if (vpart == null)
					vpart = part;
			}

			objPos = vpart.GetCarPosition(vpos, lane);

			objRot = vpart.GetCarRotation(vpos);

			objRot *= reversedLane ? carType.modelRotationReversed : carType.modelRotation;
		}

		var lp = GetLane(lane);

		// Instantiate object
		var obj = mVehiclesPool.Spawn(carType.transform, objPos, objRot).gameObject;

		var c = obj.GetComponent<Car>();
		c.Init(this, part, pos, lane, Mathf.Abs(lp.LaneSpeed), reversedLane);
		c.LaneEntry = lp.InsertCarEntry(c);

		// Remove collectables in front of reversed car
		if (mPlayerCar != null && lane < 0)
		{
			// Closing speed is player speed minus lane speed, so with -35 lanes it is the player
			// speed plus 35.
			var t = GetTimeForDistance(pos - mPlayerCar.BahnPosition, mPlayerCar.speed - lp.LaneSpeed, mPlayerCar.acceleration);
			var po = pos + lp.LaneSpeed * t;
			lp.RemoveCollectablesInRange(po - c.length * 0.5f, po + c.length * 0.5f);
		}

		// Friends profile image
		if (mPlayerCar != null && mFriendSet.Count != 0)
		{
			var spawnCarOnSideWithCollectables = false;
			if (mCoinLaneSign > 0)
			{
				// Overtaking lane
				spawnCarOnSideWithCollectables = lane > 0;
			}
			else if (mCoinLaneSign < 0)
			{
				// Backwards lane
				spawnCarOnSideWithCollectables = lane < 0;
			}

			if (mActiveCarAvatar == null || !mActiveCarAvatar.Active)
			{
				var avatar = c.GetComponent<CarAvatar>();
				if (avatar != null)
				{
					if (spawnCarOnSideWithCollectables)
					{
						// A quarter of eligible cars get the avatar, and only while no avatar is
						// active.
						var chance = 0.25f;
						var pickRand = UnityEngine.Random.value;
						if (pickRand < chance)
						{
							avatar.SetProfile(mFriendSet[UnityEngine.Random.Range(0, mFriendSet.Count)]);
							mActiveCarAvatar = avatar;
						}
					}
				}
			}
		}

		return c;
	}

	/// <summary>
	/// Same as AppendPart but curved: coins are placed before the pose advances, and the yaw grows
	/// by curveDegree. See AppendEditorCurve for the arc numbers.
	/// </summary>
	AutobahnPart AppendCurve(Transform baseObj, float len, float posExtra, float rot, float curveDegree)
	{
		var nextPartPosition = mNextPartPosition;
		var nextPartRotation = Quaternion.Euler(0f, mNextPartRotation, 0f);
		var prevRot = nextPartRotation;

		nextPartPosition += nextPartRotation * new Vector3(0f, 0f, (len + posExtra) * 0.5f);

		nextPartRotation = Quaternion.Euler(0f, rot, 0f) * nextPartRotation;

		var obj = mBahnPool.Spawn(baseObj, nextPartPosition, nextPartRotation).gameObject;
		if (curveDegree < 0f)
			obj.transform.localScale = new Vector3(-1f, 1f, 1f);
		else
			obj.transform.localScale = Vector3.one;

		var b = mAutobahnPartPool.Spawn();
		b.Init(mNextPartId++, mNextPartOffset, len, mNextPartPosition, prevRot, obj);
		if (mParts.Count > 0)
		{
			b.Prev = mParts[mParts.Count - 1];
			b.Prev.Next = b;
		}
		b.curved = true;
		b.curveDegree = curveDegree;
		mParts.Add(b);

		SpawnCollectables(b);

		var baseFact = 2f / Mathf.PI / curveDegree * 90f * len;

		mNextPartOffset += len;
		mNextPartPosition += prevRot * new Vector3((1f - Mathf.Cos(curveDegree * Mathf.Deg2Rad)) * baseFact, 0, Mathf.Sin(curveDegree * Mathf.Deg2Rad) * baseFact);
		mNextPartRotation += curveDegree;
		MoveStretchedPartTo(b, mNextPartPosition, Quaternion.Euler(0f, mNextPartRotation, 0f));

		return b;
	}

	/// <summary>
	/// Lowers each listed car's speed by a per second until duration passes; the count is fixed at
	/// the start.
	/// </summary>
	IEnumerator DecelerateCars(IList<Car> cars, float a, float duration)
	{
		var numCars = cars.Count;
		var time = 0f;
		while (time < duration)
		{
			var delta = Time.deltaTime;
			time += delta;

			for (int i = 0; i < numCars; i++)
				cars[i].speed -= delta * a;
			
			yield return null;
		}
	}

	/// <summary>
	/// Blocks the lane and predicts each car's position after duration. The last car overlapping
	/// the window from minus to plus four player lengths is chosen; the walk stops once a car lies
	/// past the window. From s = v t minus a t squared / 2, a is the constant deceleration to cover
	/// the shorter distance, applied to every car up to the chosen one.
	/// </summary>
	public void BlockLaneForPlayer(float duration, int lane, PlayerCar playerCar)
	{
		var l = GetLane(lane);
		l.Blocked = true;

		var laneMoveDist = l.LaneSpeed * duration;

		// Find nearest car within interval :/
		var interestHalf = playerCar.car.length * 4f;
		var interestStart = -interestHalf;
		var interestEnd = interestHalf;

		Car nearestCar = null;

		var c = l.First;
		while (c != null)
		{
			var carPosWhenPlayerSwitched = c.Car.BahnPosition + laneMoveDist;
			var halfLength = c.Car.length * 0.5f;

			if ((carPosWhenPlayerSwitched + halfLength) > interestStart && (carPosWhenPlayerSwitched - halfLength) < interestEnd)
				nearestCar = c.Car;
			else if ((carPosWhenPlayerSwitched - halfLength) > interestEnd)
				break;

			c = c.Next;
		}

		// Calculate initial speed for somewhat smooth round-away lane
		if (nearestCar != null)
		{
			var distToTravelUntilPlayerArrived = interestStart - nearestCar.length * 0.5f - nearestCar.BahnPosition;
			var a = 2f * (laneMoveDist - distToTravelUntilPlayerArrived) / (duration * duration);

			var carsToStop = new List<Car>();
			c = l.First;
			while (c != null)
			{
				carsToStop.Add(c.Car);

				if (c.Car == nearestCar)
					break;

				c = c.Next;
			}

			StartCoroutine(DecelerateCars(carsToStop, a, duration));
		}
	}

	/// <summary>
	/// Clears both queues, unblocks, and sets every car back to the lane's full speed, which ends
	/// the effect of DecelerateCars.
	/// </summary>
	public void UnblockLane(int lane)
	{
		// Unblock lane for playerCar
		var l = GetLane(lane);
		if (l == null) 
			return;
		
		l.QueueAhead.Clear();
		l.QueueBehind.Clear();
		l.Blocked = false;

		var c = l.First;
		while (c != null)
		{
			c.Car.speed = Mathf.Abs(l.LaneSpeed);
			c = c.Next;
		}
	}

	public void StartGame()
	{
		mGameStarted = true;
	}

	/// <summary>
	/// Repeated calls are ignored. A player on lane 0 or no player leaves side 0, which blocks
	/// spawns on both sides.
	/// </summary>
	public void EnterCollisionMode()
	{
		if (mCollisionMode)
			return;

		mCollisionMode = true;
		mCollisionSide = 0;

		// Spawn in current lane only, do not switch coins
		if (mPlayerCar != null && mPlayerCar.Lane != 0)
			mCollisionSide = mPlayerCar.Lane <= 0 ? -1 : 1;
	}

	public void LeaveCollisionMode()
	{
		if (!mCollisionMode)
			return;

		mCollisionMode = false;
	}

	/// <summary>
	/// Entry type for mCollectableSpawnQueue, pairing a prefab with its target lane.
	/// </summary>
	private struct QueuedCollectable
	{
		public Lane lane;
		public Collectable prefab;

		public QueuedCollectable(Collectable prefab, Lane lane)
		{
			this.prefab = prefab;
			this.lane = lane;
		}
	}

	/// <summary>
	/// Spawns 100 ahead in the player's lane at the player's speed. It is instantiated directly,
	/// not from the vehicle pool, and no lane entry is inserted for it.
	/// </summary>
	public void SpawnTestCar()
	{
		if (mPlayerCar == null)
			return;

		var carPrefab = MainMenu.Instance.GetCarPrefab(null, false);
		var obj = Instantiate(carPrefab.gameObject, objectSpawnPos, Quaternion.identity);
		var testCar = obj.GetComponent<Car>();
		testCar.Init(this, null, mPlayerCar.BahnPosition + 100.0f, mPlayerCar.Lane, mPlayerCar.speed, true);
	}
}
