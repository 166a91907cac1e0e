/*
 * A Unity asset of world-wide road defaults: lane count, terrain depth, road widths, the middle
 * width and a link to shared model globals.
 */
using UnityEngine;

namespace RoadSystem
{
  [CreateAssetMenu]
  public class WorldInfo : ScriptableObject
  {
    public ModelGlobals globals;

    public int defaultNumLanes = 3;
    public float defaultTerrainDepth = 200f;
    public float defaultRoadExtraWidth = 2f;
    public float defaultRoadWidth = 33f;
    public float roadMiddleWidth = 6.05f;

    /// <summary>
    /// Road width plus the extra margin; with the defaults, 33 + 2 gives 35.
    /// </summary>
    public float defaultRoadWidthPlus
    {
      get { return defaultRoadWidth + defaultRoadExtraWidth; }
    }
  }

}
