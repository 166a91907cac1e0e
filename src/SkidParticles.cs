using UnityEngine;

/// <summary>
/// Tyre smoke that follows a skidding wheel. After StopParticles no new smoke is made; fadeTime seconds
/// later, when the last smoke is gone, the object is switched off and its pool takes it back.
/// </summary>
public class SkidParticles : MonoBehaviour, IPoolable
{
	public float fadeTime = 2f;

	private ParticleSystem[] mParticleSystems;
	private bool mStopped;
	private float mStopTime;

	void Awake()
	{
		mParticleSystems = GetComponentsInChildren<ParticleSystem>();
	}

	public void _Start(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
		mStopped = false;
		gameObject.SetActive(true);

		for (int i = 0; i < mParticleSystems.Length; i++)
		{
			mParticleSystems[i].Clear();
			mParticleSystems[i].Play();
		}
	}

	public void MoveTo(Vector3 position, Quaternion rotation)
	{
		transform.position = position;
		transform.rotation = rotation;
	}

	public void StopParticles()
	{
		if (mStopped)
			return;

		mStopped = true;
		mStopTime = Time.time;
		for (int i = 0; i < mParticleSystems.Length; i++)
			mParticleSystems[i].Stop();
	}

	public bool DoUpdate()
	{
		if (mStopped && Time.time - mStopTime >= fadeTime)
		{
			gameObject.SetActive(false);
			return false;
		}
		return true;
	}
}
