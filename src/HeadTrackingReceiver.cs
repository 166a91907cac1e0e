using System.Globalization;
using UnityEngine;

/// <summary>
/// Receives head-tracking reports from the native camera plugin, which sends them to this object's
/// OnHeadTrackingEvent as text "isTracking,x,y,z" (the head position relative to the screen, z
/// pointing away from it). Tracking counts as available once a first report has arrived.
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

	public static bool isAvailable { get; private set; }

	public static HeadTrackingEvent lastEvent { get; private set; }

	void OnHeadTrackingEvent(string report)
	{
		string[] parts = report.Split(',');
		if (parts.Length != 4)
		{
			Debug.LogWarning("[HeadTracking] Unreadable report: " + report);
			return;
		}

		HeadTrackingEvent e = new HeadTrackingEvent();
		e.isTracking = parts[0].Trim() == "1" || parts[0].Trim().ToLowerInvariant() == "true";
		e.x = float.Parse(parts[1], CultureInfo.InvariantCulture);
		e.y = float.Parse(parts[2], CultureInfo.InvariantCulture);
		e.z = float.Parse(parts[3], CultureInfo.InvariantCulture);
		lastEvent = e;
		isAvailable = true;
	}
}
