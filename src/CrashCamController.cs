using UnityEngine;

/// <summary>
/// Steers the camera rig (the main camera's parent, which carries this component) once the player has
/// crashed: the rig glides to the position the road camera would take (targetPos) and turns to the
/// followed object. The car being followed (carTarget) reports how interesting its crash still is; the
/// run ends when that has died down.
/// </summary>
public class CrashCamController : MonoBehaviour
{
	static CrashCamController msInstance;

	public static CrashCamController Instance { get { return msInstance; } }

	/// <summary>
	/// Share of the remaining distance to targetPos covered per second.
	/// </summary>
	[SerializeField]
	float m_FollowSpeed = 2f;

	/// <summary>
	/// Share of the remaining turn towards the followed point done per second.
	/// </summary>
	[SerializeField]
	float m_TurnSpeed = 3f;

	/// <summary>
	/// Object the camera looks at; with none it looks at the biggest hit, else at playerPosition.
	/// </summary>
	public Transform target { get; set; }

	public bool targetSet { get { return target != null; } }

	/// <summary>
	/// Position the rig moves to after the crash.
	/// </summary>
	public Vector3 targetPos { get; set; }

	/// <summary>
	/// The car whose crash the camera follows; that car keeps mostInterstingVal up to date.
	/// </summary>
	public Car carTarget { get; private set; }

	public float mostInterstingVal { get; set; }

	public bool crashStarted { get; set; }

	/// <summary>
	/// Where the player car crashed.
	/// </summary>
	public Vector3 playerPosition { get; set; }

	void Awake()
	{
		msInstance = this;
	}

	void OnDestroy()
	{
		if (msInstance == this)
			msInstance = null;
	}

	/// <summary>
	/// Follows the given object and car from now on.
	/// </summary>
	public void forceSwitchToTarget(Transform newTarget, Car car)
	{
		target = newTarget;
		carTarget = car;
	}

	float mBiggestDamage;
	Vector3 mBiggestDamagePosition;

	/// <summary>
	/// A hit on a crashed car, as Car reports it: the biggest one is kept, and the view looks there
	/// while it follows no object.
	/// </summary>
	public void recordDamage(float damage, Vector3 position)
	{
		if (damage <= mBiggestDamage)
			return;
		mBiggestDamage = damage;
		mBiggestDamagePosition = position;
	}

	void LateUpdate()
	{
		if (!crashStarted)
			return;

		transform.position = Vector3.Lerp(transform.position, targetPos, Mathf.Min(1f, m_FollowSpeed * Time.deltaTime));

		Vector3 focus = target != null ? target.position : mBiggestDamage > 0f ? mBiggestDamagePosition : playerPosition;
		Vector3 direction = focus - transform.position;
		if (direction.sqrMagnitude > 0.01f)
		{
			Quaternion look = Quaternion.LookRotation(direction);
			transform.rotation = Quaternion.Slerp(transform.rotation, look, Mathf.Min(1f, m_TurnSpeed * Time.deltaTime));
		}
	}
}
