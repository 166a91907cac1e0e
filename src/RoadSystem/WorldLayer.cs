using UnityEngine;

namespace RoadSystem
{
  /// <summary>
  /// Represents a layer of the world that should be clustered for culling
  /// </summary>
  public class WorldLayer : MonoBehaviour
  {
    // =================================================================
    // settings for the layers
    public bool groundLayer;
    public bool clusterChildren;
    public bool mergeMeshes;
    public bool foregroundLayer;

    [Range(0.0f, 3.0f)]
    public float meshReduceWeight;
    public bool cullInDistance;
    public int clusterDepth = 4;
    [Range(0.0f, 1.0f)]
    public float cullThreshold = 0.01f;

    /// <summary>
    /// Foreground layers go on the "BackgroundNear" layer, all others on "Background".
    /// </summary>
    public int layerMask
    {
      get
      {
        return foregroundLayer ?
          LayerMask.NameToLayer("BackgroundNear") :
          LayerMask.NameToLayer("Background");
      }
    }
  }

}
