using UnityEngine;

/// <summary>
/// Smooths a traffic car's mesh while it drives: after StartInterpolating the mesh follows the car's
/// body, placed between the body's poses of the last two fixed steps by InterpolationManager.
/// </summary>
public class InterpolatedTransform : MonoBehaviour
{
	private Transform mTarget;
	private bool mInterpolating;
	private float mSampleTime;
	private Vector3 mPos0;
	private Vector3 mPos1;
	private Quaternion mRot0;
	private Quaternion mRot1;

	/// <summary>
	/// Starts following target from the given pose, without a jump from an older pose.
	/// </summary>
	public void StartInterpolating(Transform target, Vector3 position, Quaternion rotation)
	{
		mTarget = target;
		mPos0 = mPos1 = position;
		mRot0 = mRot1 = rotation;
		mSampleTime = Time.fixedTime;
		mInterpolating = true;
	}

	public void StopInterpolating()
	{
		mInterpolating = false;
		mTarget = null;
	}

	void OnDespawned()
	{
		StopInterpolating();
	}

	void Update()
	{
		if (!mInterpolating)
			return;

		if (mTarget == null)
		{
			StopInterpolating();
			return;
		}

		// The body's pose is taken once per fixed step that has passed, so the two poses are those
		// of the last two steps.
		if (Time.fixedTime != mSampleTime)
		{
			mSampleTime = Time.fixedTime;
			mPos0 = mPos1;
			mRot0 = mRot1;
			mPos1 = mTarget.position;
			mRot1 = mTarget.rotation;
		}

		float a = InterpolationManager.InterpolationAlpha;
		transform.position = Vector3.LerpUnclamped(mPos0, mPos1, a);
		transform.rotation = Quaternion.LerpUnclamped(mRot0, mRot1, a);
	}
}
