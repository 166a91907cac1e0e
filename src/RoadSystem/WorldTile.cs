using UnityEngine;
using EasyEditor;

namespace RoadSystem
{
  /// <summary>
  /// This class represents a stack of world tiles. A world tile has
  /// a LOT of preview objects in it, which makes it nearly impossible to
  /// have more than one preview on the screen.<br/>
  /// This class provides easier access and is used to stack multiple tiles
  /// to show previews ...
  /// </summary>
  public class WorldTile : MonoBehaviour
  {

    [ReadOnly]
    [SerializeField]
    private WorldTileInfo m_WorldTile;

    [HideInInspector]
    public WorldTileCluster[] clusters;

    public RoadTexture roadTexture;

    public int numClusters = 4;

    /// <summary>
    /// The road parts of this tile
    /// </summary>
    public WorldTileInfo tileInfo
    {
      get { return m_WorldTile; }
      set { m_WorldTile = value; }
    }

    private void Awake()
    {
    }

    /// <summary>
    /// Update the stuff
    /// </summary>
    [Inspector]
    public void UpdateRoad()
    {
      if (m_WorldTile == null)
        return;

      m_WorldTile.UpdateParts();
    }

    /// <summary>
    /// Prepares all children by merging them into one object
    /// </summary>
    public void Prewarm()
    {
      for (int i=0; i<clusters.Length; i++)
      {
        WorldTileCluster tile = clusters[i];
        if (tile != null)
          tile.Prewarm();
      }
    }

    /// <summary>
    /// Builds a preview mesh of the unoptimised parts with fixed widths; the parts array must not
    /// be null.
    /// </summary>
    public void UpdateMesh()
    {
      MeshBuilder builder = new MeshBuilder(false, 1);
      float radius = 100.0f;
      float innerRadius = 5.0f;
      int numSegments = 8;

      // lastFinalIndex carries the end row of each part over so consecutive parts share vertices.
      RoadPart[] parts = m_WorldTile.roadParts;
      int lastFinalIndex = -1;
      for (int i=0; i<parts.Length; i++)
      {
        lastFinalIndex = parts[i].AddToMesh(builder, numSegments, innerRadius, radius, lastFinalIndex);
      }

      MeshFilter filter = GetComponent<MeshFilter>();
      filter.mesh = builder.GenerateMesh("WorldTile");
    }
  }

}
