/*
 * Each enabled spill registers in a static list. FindOilSpill tests a ground point against these
 * spills as circles on the XZ plane.
 */
using UnityEngine;
using System.Collections.Generic;

public class OilSpill : MonoBehaviour
{
	public float		radius = 0.0f;
	public float		forwardFriction = 20.0f;

	private Transform	mTransform;

	// Use this for initialization
	void Awake()
	{
		mTransform = transform;
	}

	static private List<OilSpill>	msActiveSpills = new List<OilSpill>();

	void OnEnable()
	{
		msActiveSpills.Add(this);
	}

	void OnDisable()
	{
		msActiveSpills.Remove(this);
	}

	/// <summary>
	/// Returns the first spill, in enable order, whose radius contains the point, and passes out
	/// its friction. When nothing matches it returns null with friction 1. A spill with the default
	/// radius of 0 never matches, because the test is strictly less than.
	/// </summary>
	public static OilSpill FindOilSpill(Vector3 groundHit, out float forwardFriction)
	{
		forwardFriction = 1.0f;

		groundHit.y = 0.0f;

		int	count = msActiveSpills.Count;
		for (int i = 0; i < count; i++)
		{
			OilSpill	spill = msActiveSpills[i];
			if (spill == null)
				continue;

			Vector3		spillPos = spill.mTransform.position;

			spillPos.y = 0.0f;

			float	radius = spill.radius;

			if ((groundHit - spillPos).sqrMagnitude < (radius * radius))
			{
				forwardFriction = spill.forwardFriction;
				return spill;
			}
		}

		return null;
	}
}
