using UnityEngine;

/// <summary>
/// Holds the latest head-tracking report of the native camera plugin: the head position relative to
/// the screen, z pointing away from it. There is no plugin here, so tracking is never available and
/// no report arrives.
/// </summary>
public class HeadTrackingReceiver : MonoBehaviour
{
	public class HeadTrackingEvent
	{
		public bool isTracking;
		public float x;
		public float y;
		public float z;
	}

	public static bool isAvailable { get; }

	public static HeadTrackingEvent lastEvent { get; }
}
