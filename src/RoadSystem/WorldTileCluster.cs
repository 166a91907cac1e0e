using EasyEditor;
using System.Linq;
using UnityEngine;

namespace RoadSystem
{

  /// <summary>
  /// A cluster of a <see cref="WorldTile"/>.
  /// It contains layers of <see cref="WorldTileLayerCluster"/> to handle culling for that layer.
  /// </summary>
  public class WorldTileCluster : MonoBehaviour, IBakeable
  {
    [SerializeField]
    [ReadOnly]
    bool

      // Used to prevent more than one merge
      m_Prewarmed;

    [ReadOnly]
    [SerializeField]
    private WorldTile
      m_WorldTile;

    [SerializeField]
    [ReadOnly]
    private float
      // The relative offset to the world tile
      m_Start;

    [ReadOnly]
    [SerializeField]
    private float
      // A guess at the avg. width that will be visible max
      m_Length;

    [HideInInspector]
    public GameObject[] layers;
    [HideInInspector]
    public GameObject roadLayer;

    public WorldTile worldTile
    {
      get { return m_WorldTile; }
    }

    public float StartPos
    {
      get { return m_Start; }
    }

    public float Length
    {
      get { return m_Length; }
    }

    public void Init(WorldTile worldTile, float start, float length)
    {
      m_WorldTile = worldTile;
      m_Start = start;
      m_Length = length;
    }

    /// <summary>
    /// roadPos is relative to the start of the tile. The plane faces backwards along the road
    /// through the centre line.
    /// </summary>
    public Plane GetPlaneDepth(float roadPos)
    {
      RoadPart[] parts = worldTile.tileInfo.optimizedRoadParts;

      RoadPart part = RoadPart.FindPart(parts, roadPos);

      Vector3 position = part.GetPosition(roadPos, 0.0f);
      Vector3 forward = part.GetForwardVector(roadPos);
      return new Plane(-forward, position);
    }

    public Plane GetPlaneSide(float roadPos)
    {
      RoadPart[] parts = worldTile.tileInfo.optimizedRoadParts;

      RoadPart part = RoadPart.FindPart(parts, roadPos);

      Vector3 position = part.GetPosition(roadPos, 0.0f);
      Vector3 right = part.GetRightVector(roadPos);
      return new Plane(right, position);
    }

    /// <summary>
    /// Returns an approximation of a plane along the road where position is greater than this cluster
    /// </summary>
    public Plane GetEndPlane()
    {
      // Uses the cluster's end position within the tile.
      float roadPos = m_Start + m_Length;
      return GetPlaneDepth(roadPos);
    }

    public void ShowLayers()
    {
      if (layers == null)
        return;
      for (int i=0; i<layers.Length; i++)
      {
        layers[i].SetActive(true);
      }
    }

    /// <summary>
    /// Prepares all children by merging them into one object
    /// </summary>
    public void Prewarm()
    {
      // In the editor prewarm runs again every time; in play mode only once.
      if (m_Prewarmed && Application.isPlaying)
        return;
      // Static batching marks all mesh children static and merges them under this object; in play
      // mode only if static backgrounds are enabled.
      if (!Application.isPlaying || RuntimeGlobals.Instance.staticBackground) // don't create static things on runtime (static is basically a mini-bake)
      {
        // We can't use StaticBatchingUtility.CombineRoots because it filters by presendence of MeshFilters ...
        GameObject[] objects = GetComponentsInChildren<MeshFilter>().Select(mf => mf.gameObject).ToArray();
        foreach (GameObject go in objects)
        {
          go.isStatic = true;
        }
        StaticBatchingUtility.Combine(objects, this.gameObject);

        m_Prewarmed = true;
      }
    }

    private void Start()
    {
      Prewarm();
      ShowLayers();
    }

    public void Bake()
    {
      Debug.Log("Baking terrain cluster " + name);
      Prewarm();
    }

  }

}
