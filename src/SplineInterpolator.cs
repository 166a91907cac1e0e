using UnityEngine;

/// <summary>
/// Moves the object through points at given times: a Catmull-Rom curve through the positions, the
/// rotation turning evenly from point to point. SplineController sets up the runs.
/// </summary>
public class SplineInterpolator : MonoBehaviour
{
	private Vector3[] mPositions;
	private Quaternion[] mRotations;
	private float[] mTimes;
	private bool mLoop;
	private bool mRunning;
	private float mTime;

	/// <summary>
	/// Places the object on the first point and starts moving. times[i] is when point i is reached
	/// (times[0] = 0); a loop's last point equals its first and the run starts over after it.
	/// </summary>
	public void Play(Vector3[] positions, Quaternion[] rotations, float[] times, bool loop)
	{
		mPositions = positions;
		mRotations = rotations;
		mTimes = times;
		mLoop = loop;
		mTime = 0f;
		mRunning = true;
		Apply(0f);
	}

	void Update()
	{
		if (!mRunning)
			return;

		mTime += Time.deltaTime;
		float end = mTimes[mTimes.Length - 1];
		if (mTime >= end)
		{
			if (mLoop && end > 0f)
			{
				mTime %= end;
			}
			else
			{
				mTime = end;
				mRunning = false;
			}
		}
		Apply(mTime);
	}

	void Apply(float time)
	{
		int last = mPositions.Length - 1;
		if (last == 0)
		{
			transform.position = mPositions[0];
			transform.rotation = mRotations[0];
			return;
		}

		int i = 0;
		while (i < last - 1 && time >= mTimes[i + 1])
			i++;
		float span = mTimes[i + 1] - mTimes[i];
		float t = span > 0f ? Mathf.Clamp01((time - mTimes[i]) / span) : 1f;

		// Neighbours for the curve's tangents: the end points repeat, a loop wraps round
		// (its last point is its first).
		Vector3 p0 = i > 0 ? mPositions[i - 1] : (mLoop ? mPositions[last - 1] : mPositions[0]);
		Vector3 p3 = i + 2 <= last ? mPositions[i + 2] : (mLoop ? mPositions[1] : mPositions[last]);
		transform.position = CatmullRom(p0, mPositions[i], mPositions[i + 1], p3, t);
		transform.rotation = Quaternion.Slerp(mRotations[i], mRotations[i + 1], t);
	}

	static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
	{
		float t2 = t * t;
		float t3 = t2 * t;
		return 0.5f * (2f * p1 + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
	}
}
