/*
 * Inspector data only: start spline paths and a duration, with no behaviour.
 */
using UnityEngine;

public class SpawnPos : MonoBehaviour {
    public SplinePath startPath;
    public float startPathDuration;
    public SplinePath startPathCrate;
}
