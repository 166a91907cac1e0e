using System;
using UnityEngine;

/// <summary>
/// Moves its object along a SplinePath in Duration seconds, through the SplineInterpolator next to
/// it. The path is read when the run starts, so changing its points affects the next run.
/// </summary>
[RequireComponent(typeof(SplineInterpolator))]
public class SplineController : MonoBehaviour
{
	[SerializeField]
	private SplinePath m_Path;

	/// <summary>Seconds from the first point to the last (one lap when closed).</summary>
	public float Duration = 10f;
	/// <summary>Start the run in Start.</summary>
	public bool AutoStart = true;
	/// <summary>Close the path back to its first point and keep going round.</summary>
	public bool AutoClose = false;
	/// <summary>Hide the renderers of the path's point markers when a run starts.</summary>
	public bool HideOnExecute = true;
	/// <summary>
	/// Split Duration by the distance between the points, for an even speed; otherwise every
	/// stretch between two points takes the same time.
	/// </summary>
	public bool ForceAverageVelocity = false;

	void Start()
	{
		if (AutoStart && m_Path != null)
			FollowSpline();
	}

	public void SetPath(SplinePath path)
	{
		m_Path = path;
	}

	/// <summary>
	/// Starts a run over the current path from its first point, or from its last when reversed.
	/// </summary>
	public void FollowSpline(bool reversed = false)
	{
		Transform[] points = m_Path.GetPoints();
		if (points.Length == 0)
			return;
		if (reversed)
			Array.Reverse(points);

		if (HideOnExecute)
		{
			foreach (Renderer marker in m_Path.GetComponentsInChildren<Renderer>())
				marker.enabled = false;
		}

		int count = points.Length + (AutoClose ? 1 : 0);
		Vector3[] positions = new Vector3[count];
		Quaternion[] rotations = new Quaternion[count];
		for (int i = 0; i < count; i++)
		{
			Transform point = points[i % points.Length];
			positions[i] = point.position;
			rotations[i] = point.rotation;
		}

		// The time each point is reached, from 0 to Duration.
		float[] times = new float[count];
		float[] lengths = new float[count];
		for (int i = 1; i < count; i++)
			lengths[i] = lengths[i - 1] + (ForceAverageVelocity ? Vector3.Distance(positions[i - 1], positions[i]) : 1f);
		for (int i = 1; i < count; i++)
			times[i] = lengths[count - 1] > 0f ? Duration * lengths[i] / lengths[count - 1] : Duration;

		GetComponent<SplineInterpolator>().Play(positions, rotations, times, AutoClose);
	}
}
