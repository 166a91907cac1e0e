/*
 * Lets the player's car take over the car directly ahead in its lane. Each frame Update finds the
 * next car in the lane. When that car is within range, Update plays a sound, sets hasAction and
 * places a ground marker under it. OnSwipeUp or HandleDoubleTap call DoAction, which starts a
 * hack: it saves the speed, puts particles on the target, starts the cooldown and decides whether
 * the hack can succeed. While hacking, Update slows the car and pulls the camera back, and DoHack
 * replaces the player's mesh, body, wheels and physics with copies of the target's, adds the
 * matching ability component and despawns the target. A lane change cancels the hack, and a crash
 * cleans up once.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerCar))]
public class Hackervan : MonoBehaviour
{
	private Car mCar;

	private PlayerCar mPlayerCar;

	/// <summary>
	/// Time a hack may take before it completes, the cooldown set when a hack starts, and the span
	/// over which speed is eased down.
	/// </summary>
	public float timeToHack = 3f;

	public bool HasHacked;

	private bool mHackingInProgress;

	private float mHackingTime;

	/// <summary>
	/// Gaps are measured from the target's BahnPosition to the player's BahnPosition plus half the
	/// player's length. With the target at 125, the player at 100 and a length of 4, the gap is 23.
	/// That is within maxHackingDist (30) and above minHackingDist (10), and the hack completes
	/// once the gap falls to hackingDist.
	/// </summary>
	public float maxHackingDist = 30f;

	public float minHackingDist = 10f;

	public float hackingDist = 10f;

	public Animator SateliteDish;

	public GameObject ParticleSys;

	/// <summary>
	/// Earliest Time.time at which a new hack may start. It also stops new targets from being
	/// marked until then.
	/// </summary>
	private float mNextHackTime;

	public GameObject spawnedParticles;

	private bool mTruckHack;

	private Car mCarToHack;

	/// <summary>
	/// Camera distance taken in Awake and put back each frame while no hack is in progress.
	/// </summary>
	private float mDefCamDistance;

	public float minSpeedClamping;

	/// <summary>
	/// Speed taken when a hack starts. It is restored on cancel and once after the hack, guarded by
	/// SpeedReset.
	/// </summary>
	private float SavedSpeed;

	private bool SpeedReset;

	public GameObject GroundParticleSys;

	private GameObject spawnedGroundParticles;

	public AudioSource inRangeEffect;

	public AudioSource progressEffect;

	public AudioSource cancelEffect;

	/// <summary>
	/// Decided once in DoAction. When it is false the hack never completes or slows the car, and it
	/// stays in progress until a lane change or crash ends it.
	/// </summary>
	private bool successfulHack;

	public Explosion crashExplosion;

	public GameObject BoostPrefab;

	/// <summary>
	/// Makes the crash cleanup in Update run only once.
	/// </summary>
	private bool cleanup;

	public bool IsHacking
	{
		get
		{
			return this.mHackingInProgress;
		}
	}

	private void Awake()
	{
		this.mCar = base.GetComponent<Car>();
		this.mPlayerCar = base.GetComponent<PlayerCar>();
		this.mDefCamDistance = this.mPlayerCar.defaultCameraDistance;
		this.mPlayerCar.hasAction.Value = false;
		// In a test drive the mesh stays hidden until Update sees the crate animation start.
		if (MainMenu.hasTestDrive)
		{
			this.mPlayerCar.car.meshTransform.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (MainMenu.CrateAnimStarted)
		{
			this.mPlayerCar.car.meshTransform.gameObject.SetActive(true);
		}
		// After a crash every later frame returns here, so no hacking logic runs again.
		if (this.mCar.HasCrashed)
		{
			if (!this.cleanup)
			{
				if (this.spawnedParticles != null)
				{
					UnityEngine.Object.Destroy(this.spawnedParticles);
				}
				if (this.spawnedGroundParticles != null)
				{
					UnityEngine.Object.Destroy(this.spawnedGroundParticles);
				}
				this.mHackingInProgress = false;
				if (this.progressEffect != null)
				{
					this.progressEffect.Stop();
				}
				this.cleanup = true;
			}
			return;
		}
		// Changing lanes before the hack is done cancels it. Speed is restored only if a hack was
		// running. The cancel sound plays once, because the second check sees it is already
		// playing.
		if (!this.HasHacked && this.mCar.ChangingLane != Car.LaneChangeDirection.None && !this.mCar.HasCrashed)
		{
			if (this.mHackingInProgress)
			{
				Debug.Log("Hacking cancelled");
				this.cancelEffect.Play();
				this.progressEffect.Stop();
				this.mCar.speed = this.SavedSpeed;
				Debug.Log("mCar.speed set to:" + this.SavedSpeed);
			}
			this.mHackingInProgress = false;
			if (this.spawnedParticles != null)
			{
				UnityEngine.Object.Destroy(this.spawnedParticles);
			}
			if (this.spawnedGroundParticles != null)
			{
				UnityEngine.Object.Destroy(this.spawnedGroundParticles);
			}
			if (this.mCarToHack != null && !this.cancelEffect.isPlaying && !this.inRangeEffect.isPlaying)
			{
				this.cancelEffect.Play();
			}
			this.mCarToHack = null;
			this.mPlayerCar.hasAction.Value = false;
		}
		if (GameSceneManager.GameStarted && this.mCar.Autobahn != null && !this.HasHacked)
		{
			Lane lane = this.mCar.Autobahn.GetLane(this.mCar.Lane);
			Car car = null;
			if (lane != null)
			{
				car = lane.GetNextCar(this.mCar.BahnPosition);
			}
			// The target is only set when the car ahead changes, so leaving and re-entering range
			// of the same car does not replay the in-range sound.
			if (car != null && car.BahnPosition - this.mCar.BahnPosition - this.mCar.length / 2f <= this.maxHackingDist && this.mNextHackTime <= Time.time)
			{
				if (car != this.mCarToHack && this.mNextHackTime <= Time.time && !this.cancelEffect.isPlaying && !this.inRangeEffect.isPlaying)
				{
					this.inRangeEffect.Play();
					this.mCarToHack = car;
					this.mPlayerCar.hasAction.Value = true;
					if (this.spawnedGroundParticles == null)
					{
						this.spawnedGroundParticles = UnityEngine.Object.Instantiate(this.GroundParticleSys);
					}
					GroundEffect groundEffect = this.spawnedGroundParticles.GetComponent<GroundEffect>();
					if (car.meshTransform != null)
					{
						// Trucks get the marker on the tractor, with an offset down and forward.
						// Other cars get it on their mesh, raised slightly.
						Truck truck = car.GetComponent<Truck>();
						if (truck != null)
						{
							groundEffect.toFollow = truck.tractorMesh;
							groundEffect.offset = new Vector3(0f, -1.95f, 1.5f);
						}
						else
						{
							groundEffect.toFollow = car.meshTransform;
							groundEffect.offset = new Vector3(0f, 0.1f, 0f);
						}
						this.spawnedGroundParticles.SetActive(true);
					}
				}
			}
			else if (!this.mHackingInProgress && this.spawnedGroundParticles != null)
			{
				this.spawnedGroundParticles.SetActive(false);
			}
		}
		if (this.mHackingInProgress && !this.HasHacked)
		{
			this.mHackingTime += Time.deltaTime;
			float targetLength = this.mCarToHack.length;
			// The target length is raised to at least 10 before use. With default 20, target
			// length 6 (used as 10) and gap 30, the camera target is 20 - 10 + 30 = 40.
			if (targetLength < 10f)
			{
				targetLength = 10f;
			}
			this.mPlayerCar.cameraTargetDistance = this.mDefCamDistance - targetLength + (this.mCarToHack.BahnPosition - this.mCar.BahnPosition);
			// Completes on reaching hackingDist or when time runs out, but only when the hack can
			// succeed.
			if (this.mCarToHack.BahnPosition - this.mCar.BahnPosition - this.mCar.length / 2f <= this.hackingDist || this.mHackingTime > this.timeToHack)
			{
				if (this.successfulHack)
				{
					this.DoHack();
				}
			}
			if (this.successfulHack)
			{
				// Eases speed from the saved value toward minSpeedClamping. At half of timeToHack
				// it is halfway, and Lerp holds it at the end value once t passes 1.
				this.mCar.speed = Mathf.Lerp(this.SavedSpeed, this.minSpeedClamping, this.mHackingTime / this.timeToHack);
			}
		}
		else
		{
			this.mPlayerCar.defaultCameraDistance = this.mDefCamDistance;
			this.mHackingTime = 0f;
		}
		// The dish animation follows the hacking flag until the hack is done. After that the saved
		// speed is restored a single time.
		if (!this.HasHacked)
		{
			this.SateliteDish.SetBool("HackingInProgress", this.mHackingInProgress);
		}
		else if (!this.SpeedReset)
		{
			this.mCar.speed = this.SavedSpeed;
			this.SpeedReset = true;
		}
	}

	/// <summary>
	/// Waits one frame so the old body and wheels, destroyed with the deferred Destroy, are gone
	/// before the new ones start.
	/// </summary>
	private IEnumerator WaitAndStartBody()
	{
		yield return null;
		this.mCar.StartBodyAndWheels();
		yield break;
	}

	private void DoHack()
	{
		if (this.HasHacked)
		{
			return;
		}
		Debug.Log("Hacked");
		// The particles are parented to the target's mesh. They are destroyed at once so that
		// instantiating that mesh next does not copy them.
		if (this.spawnedParticles != null)
		{
			UnityEngine.Object.DestroyImmediate(this.spawnedParticles);
		}
		if (this.spawnedGroundParticles != null)
		{
			UnityEngine.Object.DestroyImmediate(this.spawnedGroundParticles);
		}
		if (!this.mTruckHack)
		{
			// A full clone of the target provides the body, wheels and carInfo that get moved
			// under the player. The mesh is copied on its own. The player's old mesh, body and
			// wheels are destroyed.
			this.mCar.BahnPosition = this.mCarToHack.BahnPosition;
			Transform meshCopy = UnityEngine.Object.Instantiate(this.mCarToHack.meshTransform);
			this.mCar.shadow = meshCopy.FindChild(this.mCarToHack.shadow.name);
			UnityEngine.Object.Destroy(this.mCar.meshTransform.gameObject);
			UnityEngine.Object.Destroy(this.mCar.body.gameObject);
			UnityEngine.Object.Destroy(this.mCar.wheels.gameObject);
			Car car = UnityEngine.Object.Instantiate(this.mCarToHack);
			this.mCar.transform.position = this.mCarToHack.transform.position;
			this.mCar.transform.rotation = this.mCarToHack.transform.rotation;
			this.mCar.meshTransform = meshCopy;
			this.mCar.carInfo = car.carInfo;
			this.mCar.body = car.body;
			this.mCar.body.transform.parent = this.mCar.transform;
			this.mCar.body.transform.localPosition = Vector3.zero;
			this.mCar.body.transform.localRotation = Quaternion.identity;
			this.mCar.wheels = car.wheels;
			this.mCar.wheels.transform.parent = this.mCar.transform;
			this.mCar.wheels.transform.localPosition = Vector3.zero;
			this.mCar.wheels.transform.localRotation = Quaternion.identity;
			this.mCar.wheelFrontLeft = car.wheelFrontLeft;
			this.mCar.wheelFrontRight = car.wheelFrontRight;
			this.mCar.wheelBackLeft = car.wheelBackLeft;
			this.mCar.wheelBackRight = car.wheelBackRight;
			this.mCar.GetComponent<Rigidbody>().mass = car.bodyProperties.mass;
			this.mCar.GetComponent<Rigidbody>().drag = this.mCar.bodyProperties.drag;
			this.mCar.GetComponent<Rigidbody>().angularDrag = car.bodyProperties.angularDrag;
			base.StartCoroutine(this.WaitAndStartBody());
			if (car.actualCarType == "CopCar")
			{
				// AddComponent runs Awake before these fields are set, so Awake is called again
				// once the siren, honk and lights are wired.
				CopCar copCar = base.gameObject.AddComponent<CopCar>();
				copCar.siren = this.mCar.meshTransform.Find("Siren").GetComponent<AudioSource>();
				copCar.honk = this.mCar.meshTransform.Find("Honk").GetComponent<AudioSource>();
				copCar.h1 = copCar.siren.transform.Find("H1").gameObject;
				copCar.h2 = copCar.siren.transform.Find("H2").gameObject;
				copCar.h3 = copCar.siren.transform.Find("H3").gameObject;
				copCar.h4 = copCar.siren.transform.Find("H4").gameObject;
				copCar.h5 = copCar.siren.transform.Find("H5").gameObject;
				copCar.duration = 0.1f;
				copCar.Awake();
			}
			else if (car.actualCarType == "Pickup")
			{
				Pickup pickup = base.gameObject.AddComponent<Pickup>();
				pickup.crashExplosion = this.crashExplosion;
				this.mPlayerCar.hasAction.Value = true;
			}
			else if (car.actualCarType == "Cubara" || car.actualCarType == "Atilog" || car.actualCarType == "Liga")
			{
				// Nitro audio, smoke and trail are cloned from BoostPrefab's CarBoost and placed
				// under the new mesh. The smoke keeps the template's local pose.
				CarBoost carBoost = base.gameObject.AddComponent<CarBoost>();
				CarBoost boostTemplate = this.BoostPrefab.GetComponent<CarBoost>();
				carBoost.crashExplosion = boostTemplate.crashExplosion;
				carBoost.nitroAudio = UnityEngine.Object.Instantiate(boostTemplate.nitroAudio);
				carBoost.nitroAudio.transform.SetParent(this.mCar.meshTransform);
				carBoost.nitroAudio.transform.localPosition = Vector3.zero;
				carBoost.nitroAudio.transform.localRotation = Quaternion.identity;
				Vector3 localPosition = boostTemplate.nitroSmoke.transform.localPosition;
				Quaternion localRotation = boostTemplate.nitroSmoke.transform.localRotation;
				carBoost.nitroSmoke = UnityEngine.Object.Instantiate(boostTemplate.nitroSmoke);
				carBoost.nitroSmoke.transform.SetParent(this.mCar.meshTransform);
				carBoost.nitroSmoke.transform.localPosition = localPosition;
				carBoost.nitroSmoke.transform.localRotation = localRotation;
				carBoost.nitroTrail = UnityEngine.Object.Instantiate(boostTemplate.nitroTrail);
				carBoost.nitroTrail.transform.SetParent(this.mCar.meshTransform);
				carBoost.nitroTrail.transform.localPosition = Vector3.zero;
				carBoost.nitroTrail.transform.localRotation = Quaternion.identity;
				carBoost.Awake();
				this.mPlayerCar.hasAction.Value = true;
			}
			// The clone is destroyed right away, since its needed parts now belong to the player.
			// The original target then leaves its lane and is despawned.
			car.meshTransform = null;
			UnityEngine.Object.DestroyImmediate(car.gameObject);
			this.mCarToHack.RemoveLaneEntry();
			this.mCarToHack.DespawnCar();
		}
		else
		{
			// Truck case: the player takes the tractor's place and parts. Body and wheels sit at a
			// fixed local offset, and the tractor Rigidbody values are written into both the
			// Rigidbody and bodyProperties.
			this.mCar.BahnPosition = this.mCarToHack.BahnPosition;
			Transform meshCopy = UnityEngine.Object.Instantiate(this.mCarToHack.meshTransform);
			Transform tractorMesh = meshCopy.FindChild("TractorMesh");
			this.mCar.shadow = meshCopy.FindChild(this.mCarToHack.shadow.name);
			UnityEngine.Object.Destroy(this.mCar.meshTransform.gameObject);
			UnityEngine.Object.Destroy(this.mCar.body.gameObject);
			UnityEngine.Object.Destroy(this.mCar.wheels.gameObject);
			Car car = UnityEngine.Object.Instantiate(this.mCarToHack);
			this.mCar.transform.position = this.mCarToHack.GetComponent<Truck>().tractor.transform.position;
			this.mCar.transform.rotation = this.mCarToHack.GetComponent<Truck>().tractor.transform.rotation;
			Truck truck = car.GetComponent<Truck>();
			if (truck == null)
			{
				Debug.Log("No Truck coomponent on Truck Object");
				return;
			}
			this.mCar.meshTransform = tractorMesh;
			this.mCar.body = truck.tractorColliders;
			this.mCar.body.transform.parent = this.mCar.transform;
			this.mCar.body.transform.localPosition = new Vector3(0f, 1.96f, -3.5f);
			this.mCar.body.transform.localRotation = Quaternion.identity;
			this.mCar.carInfo = car.carInfo;
			this.mCar.wheels = truck.tractorWheels;
			this.mCar.wheels.transform.parent = this.mCar.transform;
			this.mCar.wheels.transform.localPosition = new Vector3(0f, 1.96f, -3.5f);
			this.mCar.wheels.transform.localRotation = Quaternion.identity;
			this.mCar.wheelFrontLeft = car.wheelFrontLeft;
			this.mCar.wheelFrontRight = car.wheelFrontRight;
			this.mCar.wheelBackLeft = car.wheelBackLeft;
			this.mCar.wheelBackRight = car.wheelBackRight;
			this.mCar.GetComponent<Rigidbody>().mass = truck.tractor.mass;
			this.mCar.GetComponent<Rigidbody>().drag = truck.tractor.drag;
			this.mCar.GetComponent<Rigidbody>().angularDrag = truck.tractor.angularDrag;
			this.mCar.bodyProperties.mass = truck.tractor.mass;
			this.mCar.bodyProperties.drag = truck.tractor.drag;
			this.mCar.bodyProperties.angularDrag = truck.tractor.angularDrag;
			base.StartCoroutine(this.WaitAndStartBody());
			base.StartCoroutine(this.WaitAndDoTracktorHackStuff(meshCopy));
			// Trailer and hanger are unparented so that destroying the clone later does not take
			// them with it. They get 90% and 70% of the player's velocity. They are tagged "Decor"
			// on layer 0, then tagged "Car" again after one second, and their references are
			// cleared from the Truck.
			if (truck.trailer != null)
			{
				truck.trailerMesh.transform.parent = truck.trailer.transform;
				truck.trailer.transform.parent = null;
				truck.trailer.GetComponent<CarBodyDelegate>().enabled = false;
				truck.trailer.isKinematic = false;
				truck.trailer.velocity = this.mCar.Velocity * 0.9f;
				Hackervan.SetLayerRecursively(truck.trailer.gameObject, 0);
				Hackervan.SetTagRecursively(truck.trailer.gameObject, "Decor");
				base.StartCoroutine(Hackervan.WaitAndSetTag(1f, truck.trailer.gameObject, "Car"));
				truck.trailer.BroadcastMessage("OnCrashed", this.mCar, SendMessageOptions.DontRequireReceiver);
				truck.trailer = null;
				truck.trailerColliders = null;
				truck.trailerMesh = null;
				truck.trailerWheels = null;
			}
			if (truck.hanger != null)
			{
				truck.hangerMesh.transform.parent = truck.hanger.transform;
				truck.hanger.transform.parent = null;
				truck.hanger.GetComponent<CarBodyDelegate>().enabled = false;
				truck.hanger.isKinematic = false;
				truck.hanger.velocity = this.mCar.Velocity * 0.7f;
				Hackervan.SetLayerRecursively(truck.hanger.gameObject, 0);
				Hackervan.SetTagRecursively(truck.hanger.gameObject, "Decor");
				base.StartCoroutine(Hackervan.WaitAndSetTag(1f, truck.hanger.gameObject, "Car"));
				truck.hanger = null;
				truck.hangerColliders = null;
				truck.hangerConnector = null;
				truck.hangerMesh = null;
				truck.hangerShadow = null;
				truck.hangerWheels = null;
			}
			UnityEngine.Object.DestroyImmediate(car.gameObject);
			this.mCarToHack.RemoveLaneEntry();
			this.mCarToHack.DespawnCar();
		}
		// The camera position has its height zeroed first. The negated distance from it to the new
		// car becomes the camera distance.
		Vector3 cameraPosition = Autobahn.Instance.cameraObj.transform.position;
		cameraPosition.y = 0f;
		float flatDistance = (this.mCar.transform.position - cameraPosition).magnitude;
		this.mPlayerCar.cameraDistance = -flatDistance;
		// From here on Update's hacking logic and DoAction do nothing.
		this.HasHacked = true;
		this.mHackingInProgress = false;
		this.progressEffect.Stop();
	}

	/// <summary>
	/// Runs one frame after the truck hack. It resets the Tractor child's position, removes the
	/// named effect clone from the new mesh, then destroys the mesh copy passed in.
	/// </summary>
	private IEnumerator WaitAndDoTracktorHackStuff(Transform toDestroy)
	{
		yield return null;
		Transform tractorObj = this.mCar.meshTransform.FindChild("Tractor");
		if (tractorObj != null)
		{
			tractorObj.transform.localPosition = Vector3.zero;
		}
		Transform findTornado = this.mCar.meshTransform.FindChild("CFXM3_VortexTornado (Blue)(Clone)");
		if (findTornado != null)
		{
			UnityEngine.Object.Destroy(findTornado.gameObject);
		}
		if (toDestroy != null)
		{
			UnityEngine.Object.Destroy(toDestroy.gameObject);
		}
		yield break;
	}

	public static IEnumerator WaitAndSetTag(float timeToWait, GameObject setTagTo, string tag)
	{
		yield return new WaitForSeconds(timeToWait);
		Hackervan.SetTagRecursively(setTagTo, tag);
		yield break;
	}

	/// <summary>
	/// The true argument includes inactive children, so every object below go gets the layer.
	/// SetTagRecursively does the same for tags.
	/// </summary>
	public static void SetLayerRecursively(GameObject go, int layerNumber)
	{
		Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Transform transform = componentsInChildren[i];
			transform.gameObject.layer = layerNumber;
		}
	}

	public static void SetTagRecursively(GameObject go, string tag)
	{
		Transform[] componentsInChildren = go.GetComponentsInChildren<Transform>(true);
		for (int i = 0; i < componentsInChildren.Length; i++)
		{
			Transform transform = componentsInChildren[i];
			transform.gameObject.tag = tag;
		}
	}

	private void OnSwipeUp()
	{
		UnityEngine.Debug.Log("Hacking started");
		this.DoAction();
	}

	/// <summary>
	/// Shared start of a hack for the swipe and double-tap handlers. It does nothing after a hack
	/// or while on cooldown.
	/// </summary>
	private void DoAction()
	{
		if (this.HasHacked)
		{
			return;
		}
		if (this.mNextHackTime > Time.time)
		{
			UnityEngine.Debug.Log("Hacking on CD");
			return;
		}
		Lane lane = this.mCar.Autobahn.GetLane(this.mCar.Lane);
		Car car = null;
		if (lane != null)
		{
			car = lane.GetNextCar(this.mCar.BahnPosition);
		}
		if (car != null && car.BahnPosition - this.mCar.BahnPosition - this.mCar.length / 2f <= this.maxHackingDist)
		{
			this.SavedSpeed = this.mCar.speed;
			this.mCarToHack = car;
			this.mHackingInProgress = true;
			this.progressEffect.Play();
			this.mNextHackTime = Time.time + this.timeToHack;
			this.spawnedParticles = UnityEngine.Object.Instantiate(this.ParticleSys);
			// The Truck component decides which branch DoHack takes and where the particles
			// attach.
			if (car.GetComponent<Truck>() == null)
			{
				this.spawnedParticles.transform.SetParent(car.meshTransform);
				this.spawnedParticles.transform.localPosition = new Vector3(0f, 1.5f, 0f);
				this.mTruckHack = false;
			}
			else
			{
				this.spawnedParticles.transform.SetParent(car.GetComponent<Truck>().tractorMesh.transform);
				this.spawnedParticles.transform.localPosition = new Vector3(0f, 1.5f, 1.3f);
				this.mTruckHack = true;
			}
			this.spawnedParticles.transform.localScale = Vector3.one;
			this.spawnedParticles.transform.localRotation = Quaternion.Euler(new Vector3(270f, 0f, 0f));
			this.spawnedParticles.SetActive(true);
			// Succeeds only if the gap is above minHackingDist and the player is not in lane 0.
			// From lane 0 a started hack never completes.
			this.successfulHack = (car.BahnPosition - this.mCar.BahnPosition - this.mCar.length / 2f > this.minHackingDist && this.mCar.Lane > 0);
		}
		else if (car != null)
		{
			UnityEngine.Debug.Log("Abstand: " + (car.BahnPosition - this.mCar.BahnPosition));
		}
		else
		{
			UnityEngine.Debug.Log("Kein Auto vor dir");
		}
	}

	private void HandleDoubleTap()
	{
		UnityEngine.Debug.Log("Hacking started");
		this.DoAction();
	}
}
