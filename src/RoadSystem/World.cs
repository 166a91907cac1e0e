using UnityEngine;

namespace RoadSystem
{
	/// <summary>
	/// This is a singleton to provide easier access to information about
	/// the WorldInfo of the scene
	/// </summary>
	public class World : MonoBehaviour
	{
		private static World msInstance;

		public WorldInfo worldInfo;

		public static World Instance
		{
			get { return msInstance; }
		}

		/// <summary>
		/// The last World to wake up becomes the instance.
		/// </summary>
		private void Awake()
		{
			msInstance = this;
		}

		private void OnDestroy()
		{
			// Only clears the instance if it still points at this object, so a newer World is
			// kept.
			if (msInstance == this)
				msInstance = null;
		}
	}

}
