/*
 * Shows the water only while some water part is being rendered, and keeps it near the camera.
 * WaterPart calls FlagPartVisible as it renders, and LateUpdate reads and clears that shared flag,
 * switching the meshes, ground and particles only when the result changes. Update snaps the water
 * to a grid, and Start builds a fixed pool of ripple emitters that AddRipple and EmmitRipple use.
 */
using UnityEngine;


public class WaterController : MonoBehaviour
{
	public GameObject fullQuality;
	public GameObject lowQuality;
	public GameObject ground;
	
	public Camera followCamera;
	
	public float maxCameraDistance = 256.0f;
	public float groundLevel = ksDefaultGroundLevel;
	
	public Transform splashEffect;
	public string splashAudioId;
	public string splashSmallAudioId;
	public string bubbleAudioId;
	
	public Transform waterExplosionHeavy;
	public Transform waterExplosionLight;
	
	public ParticleEmitter rippleEffect;
	public int effectLimit = 8;
	
	public bool alwaysActive;
	public int qualityThreshold = 1;
	
	private const float ksDefaultGroundLevel = -25.0f;
	
	private Transform mParticleParent;
	private ParticleEmitter[] mRippleEffects;
	
	public static readonly float ksWaterExplosionThreshold = 5.0f;
	
	/// <summary>
	/// Set to the last instance to run Awake; other code reaches it through active and the static
	/// levels.
	/// </summary>
	private static WaterController msActive = null;
	private static bool msPartsVisible = false;
	private static bool msWasActive = false;
	
	private static float msWaterLevel;
	private static float msWaterGroundLevel = ksDefaultGroundLevel;
	
	public static WaterController active
	{
		get
		{
			return msActive;
		}
	}
	
	public static void FlagPartVisible()
	{
		msPartsVisible = true;
	}
	
	public static float waterLevel
	{
		get
		{
			return msWaterLevel;
		}
	}
	
	public static float waterGroundLevel
	{
		get
		{
			return msWaterGroundLevel;
		}
	}
	
	/// <summary>
	/// Each call leaves at most one of the two meshes on, chosen by quality level: with a threshold
	/// of 1, level 0 shows lowQuality. Hiding also stops every ripple emitter, which frees any
	/// emitter claimed by AddRipple.
	/// </summary>
	void SetActive(bool active)
	{
		if (fullQuality != null && lowQuality != null)
		{
			int q = QualitySettings.GetQualityLevel();
			
			bool isHiqh = q >= qualityThreshold;
			
			if (isHiqh)
			{
				lowQuality.SetActive(false);
				fullQuality.SetActive(active);			
			}
			else
			{
				fullQuality.SetActive(false);
				lowQuality.SetActive(active);
			}
		}
		if (ground != null)
		{
			ground.SetActive (active);
		}
		
		mParticleParent.gameObject.SetActive (active);
		
		if (!active)
		{
			for (int i = 0; i < mRippleEffects.Length; i ++)
			{
				mRippleEffects[i].emit = false;
			}
		}
	}
	
	void Awake()
	{
		msActive = this;
		msWaterLevel = this.transform.position.y;
		msWaterGroundLevel = groundLevel;
		// The water starts hidden below, so the next visible frame must show it.
		msWasActive = false;

		if (lowQuality != null)
		{
			lowQuality.SetActive (false);
		}
		
		if (fullQuality != null)
		{
			fullQuality.SetActive (false);
		}
		
		if (ground != null)
		{
			ground.SetActive (false);
		}
	}
	
	void Start()
	{
		GameObject waterParticles = new GameObject ("WaterParticles");
		mParticleParent = waterParticles.transform;
		
		if (rippleEffect != null)
		{
			mRippleEffects = new ParticleEmitter[effectLimit];
			
			for (int i = 0; i < effectLimit; i ++)
			{
				ParticleEmitter newEffect = Object.Instantiate (rippleEffect);
				(newEffect.gameObject).name = rippleEffect.name + i.ToString();
				newEffect.transform.parent = mParticleParent;
				
				newEffect.emit = false;

				mRippleEffects[i] = newEffect;
			}
		}
		else
		{
			mRippleEffects = new ParticleEmitter[0];
		}
		
		mParticleParent.gameObject.SetActive (false);
	}
	
	void Update() 
	{
		if(followCamera != null)
		{
			Vector3 cameraPos = followCamera.transform.position;
			Vector3 position = this.transform.position;
			
			// For example, with a distance of 256 and the water at x 0, a camera at x 300 moves
			// the water to Round(300/256) * 256 = 256.
			if(Mathf.Abs(cameraPos.x - position.x) > maxCameraDistance || Mathf.Abs(cameraPos.z - position.z) > maxCameraDistance)
	        {				
	            position.x = Mathf.Round(cameraPos.x/maxCameraDistance) * maxCameraDistance;
	            position.z = Mathf.Round(cameraPos.z/maxCameraDistance) * maxCameraDistance;
				
				this.transform.position = position;
			}
	    }
	}
	
	void LateUpdate()
	{
		if (alwaysActive)
		{
			msPartsVisible = true;
		}
		
		// Switching only on a change keeps SetActive from running every frame.
		if (msPartsVisible != msWasActive)
		{
			SetActive(msPartsVisible);
			msWasActive = msPartsVisible;
		}

		// Cleared so that the water hides unless some part flags itself again before the next
		// LateUpdate.
		msPartsVisible = false;
	}
	
	/// <summary>
	/// Claims the first idle emitter for continuous emission and returns it, or returns null when
	/// all are claimed.
	/// </summary>
	public ParticleEmitter AddRipple()
	{
		for (int i = 0; i < mRippleEffects.Length; i ++)
		{
			if (!mRippleEffects[i].emit)
			{
				mRippleEffects[i].emit = true;
				return mRippleEffects[i];			
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Fires a single burst from an idle emitter at the given position without claiming it; false
	/// means every emitter is claimed.
	/// </summary>
	public bool EmmitRipple(Vector3 position)
	{
		for (int i = 0; i < mRippleEffects.Length; i ++)
		{
			if (!mRippleEffects[i].emit)
			{
				mRippleEffects[i].transform.position = position;
				mRippleEffects[i].Emit();
				return true;		
			}
		}
		
		return false;
	}
	
	void OnDestroy()
	{
		// Clears the shared reference only if no newer instance has replaced it.
		if (msActive == this)
		{
			msActive = null;
		}
	}
}
