/*
 * Flies a camera around the shared waypoint array in a loop. Each frame it turns part way toward
 * the current waypoint and moves forward along its own facing, then moves on to the next waypoint,
 * wrapping to the first, once within magnitudeMax of it.
 */
using UnityEngine;

public class FlyCam : MonoBehaviour 
{
	int currentWaypoint = 0;

	public float rotateSpeed = 1.0f;
	public float moveSpeed = 10.0f;
	
	public float magnitudeMax = 10.0f;
		
	void Update () 
	{
		if(WaypointCam.waypoints.Length > 0)
		{	
			var localPosition = transform.InverseTransformPoint(new Vector3(WaypointCam.waypoints[currentWaypoint].position.x, WaypointCam.waypoints[currentWaypoint].position.y, WaypointCam.waypoints[currentWaypoint].position.z));
			var targetPos = new Vector3(WaypointCam.waypoints[currentWaypoint].position.x, WaypointCam.waypoints[currentWaypoint].position.y, WaypointCam.waypoints[currentWaypoint].position.z);
			
			var targetRot = Quaternion.LookRotation(targetPos - transform.position);
			
			// The slerp fraction is Time.deltaTime * rotateSpeed, e.g. 0.016 at 60 fps with
			// rotateSpeed 1, so the camera eases toward the waypoint rather than snapping.
			transform.rotation = Quaternion.Slerp(transform.rotation, targetRot, Time.deltaTime * rotateSpeed);
			
			
			Vector3 forward = transform.TransformDirection(Vector3.forward);
			
			transform.position += (forward * moveSpeed) * Time.deltaTime;
			
			// The distance is measured in the camera's local space and taken before this frame's
			// turn and move.
			if(localPosition.magnitude < magnitudeMax)
			{
				currentWaypoint++;
				if(currentWaypoint >= WaypointCam.waypoints.Length)
				{
					currentWaypoint = 0;
				}	
			}
		}	
	}	
}
