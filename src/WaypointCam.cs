/*
 * Publishes this object's Transforms as a static waypoint array read by FlyCam and draws them in
 * the editor as spheres.
 */
using UnityEngine;

public class WaypointCam : MonoBehaviour 
{
	public static Transform[] waypoints;
	public Color WaypointsColor = new Color (1.0f, 0.0f, 0.0f, 1.0f);
	public bool draw = true;
	
	void Awake()
	{
		// GetComponentsInChildren includes this object's own Transform, so it is a waypoint too.
		waypoints = gameObject.GetComponentsInChildren<Transform>();	
	}
	
	void OnDrawGizmos () 
	{
		if (draw) 
		{
			waypoints = gameObject.GetComponentsInChildren<Transform>();	
			foreach(Transform waypoint in waypoints)
			{
				Gizmos.color = WaypointsColor;
				Gizmos.DrawSphere(waypoint.position, 1);
				Gizmos.color = WaypointsColor;
				Gizmos.DrawWireSphere(waypoint.position,6);
			}		   
		}		
	}   
}
