using UnityEngine;

/// <summary>
/// A skid mark (the prefab's trail) that follows a skidding wheel's ground contact. After StopTrail the
/// mark stays for fadeTime seconds, then the object is switched off and its pool takes it back.
/// </summary>
public class SkidTrail : MonoBehaviour, IPoolable
{
	public float fadeTime = 5f;

	private bool mStopped;
	private float mStopTime;

	/// <summary>
	/// Placed before it is switched on, so the mark does not start where the last use ended.
	/// </summary>
	public void _StartTrail(Vector3 position)
	{
		transform.position = position;
		mStopped = false;
		gameObject.SetActive(true);
	}

	public void MoveTo(Vector3 position)
	{
		transform.position = position;
	}

	public void StopTrail()
	{
		if (mStopped)
			return;

		mStopped = true;
		mStopTime = Time.time;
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
