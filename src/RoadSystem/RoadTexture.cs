/*
 * A Unity asset that groups the road's materials and physics material with the UV offset, lane
 * width and lane count for the main surface.
 */
using UnityEngine;

namespace RoadSystem
{
  [CreateAssetMenu]
  public class RoadTexture : ScriptableObject
  {
    public Material main;
    public PhysicMaterial physicMaterial;
    public float mainUvOffset = 0.1640625f;
    public float mainUvLaneWidth = 0.25195312f;
    public int mainNumLanes = 3;

    public Material middle;
    public Material terrain;
  }

}
