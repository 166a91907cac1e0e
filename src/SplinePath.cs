using UnityEngine;

/// <summary>
/// A path for SplineController: the child transforms, in their order, are the points the object
/// passes (position and rotation).
/// </summary>
public class SplinePath : MonoBehaviour
{
	public Transform[] GetPoints()
	{
		Transform[] points = new Transform[transform.childCount];
		for (int i = 0; i < points.Length; i++)
			points[i] = transform.GetChild(i);
		return points;
	}
}
