/*
 * Keeps pools of skid trail and skid particle components under this object and hands them out
 * through static calls. Start creates both pools and registers this instance unless the device is
 * legacy. Until then, StartTrail and StartSmoke return null.
 */
using UnityEngine;

public class CarEffectsManager : MonoBehaviour
{
	public SkidTrail skidTrailPrefab;
	public int skidTrailCount;
	public SkidParticles skidParticlesPrefab;
	public int skidParticlesCount;

	public int minQualityLevel = 1;

	private static CarEffectsManager msInstance;
	public static CarEffectsManager Instance {  get { return msInstance; } }

	private static ComponentPool<SkidTrail> msTrails;
	private static ComponentPool<SkidParticles> msParticles;


	// Use this for initialization
	void Start()
	{
		if (GameSession.IsLegacyDevice()) return;
		msInstance = this;
		msTrails = new ComponentPool<SkidTrail>(skidTrailPrefab, transform, skidTrailCount);
		msParticles = new ComponentPool<SkidParticles>(skidParticlesPrefab, transform, skidParticlesCount);
	}

	// Update is called once per frame
	void Update()
	{
		// Only the registered instance advances the pools. On legacy devices no instance is
		// registered, and the pools are never built.
		if (msInstance != this) return;

		msTrails.DoUpdate();
		msParticles.DoUpdate();
	}

	public static SkidTrail StartTrail(Vector3 pos)
	{
		// Effects are refused below minQualityLevel; with the default of 1, quality level 0 always
		// gets null.
		if (msInstance == null || QualitySettings.GetQualityLevel() < msInstance.minQualityLevel) return null;

		SkidTrail ret = msTrails.ActivateComponent();
		// If the pool hands back nothing, null passes straight to the caller.
		if (ret != null)
			ret._StartTrail(pos);
		return ret;
	}

	public static SkidParticles StartSmoke(Vector3 pos, Quaternion rot)
	{
		if (msInstance == null || QualitySettings.GetQualityLevel() < msInstance.minQualityLevel) return null;

		SkidParticles ret = msParticles.ActivateComponent();
		if (ret != null)
			ret._Start(pos, rot);
		return ret;
	}
}
