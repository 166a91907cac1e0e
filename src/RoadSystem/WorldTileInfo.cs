/*
 * Stores a tile's serialized road part descriptions and rebuilds runtime road parts from them.
 * UpdateParts runs on enable and after Lock. It builds one chain with a part per description and
 * one where neighbouring straight parts are merged, then records where and at what yaw the tile
 * ends. roadLength and roadCurveDegree are summed again from the descriptions on every read.
 */
using UnityEngine;

namespace RoadSystem
{
  public class WorldTileInfo : ScriptableObject
  {
    [SerializeField]
    private WorldInfo m_WorldInfo;
    [SerializeField]
    private RoadPartInfo[] m_RoadInfo;
    [SerializeField]
    private bool m_Locked;

    /// <summary>
    /// Runtime-only chains with no SerializeField, so Unity does not save them; they stay null
    /// until UpdateParts fills them.
    /// </summary>
    private RoadPart[] m_RoadParts;
    private RoadPart[] m_OptimizedRoadParts;
    private Vector3 m_EndPosition;
    private Quaternion m_EndRotation;

    private void OnEnable()
    {
      UpdateParts();
    }

    public void UpdateParts()
    {
      if (m_RoadInfo == null || m_RoadInfo.Length == 0)
      {
        m_RoadParts = null;
        m_OptimizedRoadParts = null;
        m_EndPosition = Vector3.zero;
        m_EndRotation = Quaternion.identity;
      }
      else
      {
        // A null previous part starts the chain at the origin with zero rotation, so the end
        // values below are in tile-local space.
        m_RoadParts = RoadPart.CreateRoadParts(m_RoadInfo, null);
        UpdateOptimizedRoadParts();

        if (m_RoadParts == null || m_RoadParts.Length == 0)
        {
          m_EndPosition = Vector3.zero;
          m_EndRotation = Quaternion.identity;
        }
        else
        {
          // Alpha 1 at lateral offset 0 is the centreline end of the last unmerged part.
          m_EndPosition = m_RoadParts[m_RoadParts.Length - 1].GetPositionAlpha(1.0f, 0.0f);
          // Yaw in degrees from the summed curve angles; parts curving 30 and -10 give 20.
          m_EndRotation = Quaternion.Euler(0.0f, roadCurveDegree, 0.0f);
        }
      }
    }

    public void Lock()
    {
      m_Locked = true;
      UpdateParts();
    }

    private void UpdateOptimizedRoadParts()
    {
      m_OptimizedRoadParts = RoadPart.CreateOptimizedRoadParts(m_RoadInfo, null);
    }

    public bool locked
    {
      get { return m_Locked; }
    }

		public WorldInfo worldInfo
		{
			get { return m_WorldInfo; }
			set { m_WorldInfo = value; }
		}

    public RoadPartInfo[] roadPartInfo
    {
      get { return m_RoadInfo; }
    }

    public RoadPart[] roadParts
    {
      get { return m_RoadParts; }
    }

    public RoadPart[] optimizedRoadParts
    {
      get { return m_OptimizedRoadParts; }
    }

    public Vector3 endPosition
    {
      get { return m_EndPosition; }
    }

    public Quaternion endRotation
    {
      get { return m_EndRotation; }
    }

    public int roadCurveDegree
    {
      get
      {
        int result = 0;
        if (m_RoadInfo != null)
        {
          for (int i=0; i<m_RoadInfo.Length; i++)
          {
            RoadPartInfo part = m_RoadInfo[i];
            if (part.curved)
            {
              result += part.curveDegree;
            }
          }
        }
        return result;
      }
    }

    public int roadLength
    {
      get
      {
        int result = 0;
        if (m_RoadInfo != null)
        {
          for (int i = 0; i < m_RoadInfo.Length; i++)
          {
            // Straight and curved lengths count alike, since a curved part's length is measured
            // along its arc.
            result += m_RoadInfo[i].length;
          }
        }
        return result;
      }
    }
  }

}
