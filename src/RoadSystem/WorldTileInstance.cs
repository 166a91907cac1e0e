using UnityEngine;
using System.Collections.Generic;

namespace RoadSystem
{
  public class WorldTileInstance : PoolableUnityObject
  {
    // reference to a tile info for a certain road prefab
    private WorldTile mWorldTile;
    private WorldTileInstance mPrevious;
    private WorldTileInstance mNext;
    /// <summary>
    /// Global road position at the start of this tile; the previous tile's start plus its road
    /// length.
    /// </summary>
    private float mStartPosition; // the accumulated length of the already generated road
    private int mStartRotation; // the accumulated start rotation of the already generated road
    /// <summary>
    /// Maps tile-local positions to world space; set once in Create and reset on despawn.
    /// </summary>
    private Matrix4x4 mStartTransform;
    private Matrix4x4 mStartTransformInv;
    private RoadPart[] mRoadParts;
    private RoadPart[] mOriginialRoadParts;
    private RoadPartInfo[] mRoadPartInfo;
    private int mSpawnedClusters;

    public WorldTile WorldTile
    {
      get { return mWorldTile; }
    }

    public WorldTileInstance Next
    {
      get { return mNext; }
    }

    public WorldTileInstance Previous
    {
      get { return mPrevious; }
    }

    public float StartPosition
    {
      get { return mStartPosition; }
    }

    public float EndPosition
    {
      get
      {
        if (mWorldTile == null || mWorldTile.tileInfo == null)
          return mStartPosition;
        return mStartPosition + mWorldTile.tileInfo.roadLength;
      }
    }

    public int StartRotation
    {
      get { return mStartRotation; }
    }

    public RoadPart[] RoadParts
    {
      get { return mRoadParts; }
    }

    public RoadPartProxy FirstRoadPart
    {
      get
      {
        if (mRoadParts == null || mRoadParts.Length == 0)
          return RoadPartProxy.Null;
        return new RoadPartProxy(mRoadParts[0], this);
      }
    }

    public RoadPartProxy LastRoadPart
    {
      get
      {
        if (mRoadParts == null || mRoadParts.Length == 0)
          return RoadPartProxy.Null;
        return new RoadPartProxy(mRoadParts[mRoadParts.Length - 1], this);
      }
    }

    /// <summary>
    /// returns a valid proxy at roadPos, where (roadPos - floor(startPos)) is as small as possible
    /// </summary>
    public RoadPartProxy GetPart(float roadPos)
    {
      return RoadPartProxy.FindRoadPart(this, roadPos, true);
    }

    /// <summary>
    /// returns a proxy at roadPos, where (roadPos - floor(startPos)) is as small as possible and at position roadPos, can return null
    /// </summary>
    public RoadPartProxy FindPart(float roadPos)
    {
      return RoadPartProxy.FindRoadPart(this, roadPos, false);
    }

    /// <summary>
    /// Appends to parent when given, which also links parent.mNext here. moveBackFirstTile without
    /// a parent places the tile so that it ends at the origin.
    /// </summary>
    public void Create(WorldTile worldTile, WorldTileInstance parent, bool moveBackFirstTile = false)
    {
      mWorldTile = worldTile;
      mPrevious = parent;
      mStartTransform = Matrix4x4.identity;
      mStartTransformInv = Matrix4x4.identity;
      mStartPosition = 0.0f;
      mStartRotation = 0;
      mSpawnedClusters = 0;
      mRoadParts = worldTile.tileInfo.optimizedRoadParts;
      mOriginialRoadParts = worldTile.tileInfo.roadParts;
      mRoadPartInfo = worldTile.tileInfo.roadPartInfo;

      Vector3 worldPos = Vector3.zero;
      Quaternion worldRot = Quaternion.identity;
      if (parent != null)
      {
        // set the start position
        mStartPosition = parent.mStartPosition + parent.WorldTile.tileInfo.roadLength;
        mStartRotation = parent.StartRotation + parent.WorldTile.tileInfo.roadCurveDegree;
        // The new tile starts in world space at the parent's end point.
        worldPos = parent.transform.TransformPoint(parent.WorldTile.tileInfo.endPosition);
        worldRot = Quaternion.Euler(0.0f, mStartRotation, 0.0f);
        // connect to our parent instead
        parent.mNext = this;
      }
      else if (moveBackFirstTile)
      {
        // set the start position
        mStartPosition = -worldTile.tileInfo.roadLength;
        mStartRotation = -worldTile.tileInfo.roadCurveDegree;
        worldPos = -worldTile.tileInfo.endPosition;
        worldRot = Quaternion.identity;
      }
      transform.position = worldPos;
      transform.rotation = worldRot;

      mStartTransform = Matrix4x4.TRS(worldPos, worldRot, Vector3.one);
      mStartTransformInv = mStartTransform.inverse;
    }

    /// <summary>
    /// Pooled instances are reset in full so a reused one carries no state or links from its last
    /// use.
    /// </summary>
    private void OnDespawned()
    {
      // make sure that if any stuff is accidentally parented to this, it gets a new parent
      if (mWorldTile != null)
      {
        // Children move back under the tile prefab so they are not despawned with this instance.
        while (transform.childCount > 0)
        {
          transform.GetChild(0).SetParent(mWorldTile.transform, false);
        }
      }
      mWorldTile = null;
      mPrevious = null;
      mNext = null;
      transform.position = Vector3.zero;
      transform.rotation = Quaternion.identity;
      mStartTransform = Matrix4x4.identity;
      mStartTransformInv = Matrix4x4.identity;
      mStartPosition = 0.0f;
      mStartRotation = 0;
      mSpawnedClusters = 0;
      mRoadParts = null;
      mOriginialRoadParts = null;
      mRoadPartInfo = null;
    }

    /// <summary>
    /// Transforms a given position from the coordinate system of the <see cref="WorldTile"/> into world-space
    /// </summary>
    public Vector3 TransformPoint(Vector3 position)
    {
      return mStartTransform.MultiplyPoint3x4(position);
    }

    public void GetParts(LinkedList<AutobahnPartSpawnInfo> pOut)
    {
      for (int i=0; i<mRoadPartInfo.Length; i++)
      {
        RoadPartInfo info = mRoadPartInfo[i];
        AutobahnPartSpawnInfo spawnInfo = new AutobahnPartSpawnInfo(info);
        pOut.AddLast(spawnInfo);
      }
    }

    /// <summary>
    /// Collects parts from the end until at least minLength is gathered; returns 0 without adding
    /// anything for tiles whose curves do not sum to zero.
    /// </summary>
    public int GetStraightPartsFromBack(LinkedList<AutobahnPartSpawnInfo> pOut, int minLength, out Vector3 startPos, out float nextPartRotation)
    {
      int result = 0;
      int currentCurveDegrees = 0;
      startPos = Vector3.zero;
      nextPartRotation = 0.0f;

      // it is too difficult to get the straight part if the rest of the tile is curved, so we ignore these cases
      if (mWorldTile.tileInfo.roadCurveDegree != 0)
      {
        return 0;
      }

      for (int i=mRoadPartInfo.Length - 1; i>=0; i--)
      {
        RoadPartInfo part = mRoadPartInfo[i];
        if (result < minLength)
        {
          AutobahnPartSpawnInfo spawnInfo = new AutobahnPartSpawnInfo(part);
          pOut.AddFirst(spawnInfo);
          result += part.length;
          if (part.curved)
          {
            currentCurveDegrees -= part.curveDegree;
          }

          // Start of the earliest part taken, relative to the tile end point.
          startPos = -(mWorldTile.tileInfo.endPosition - mWorldTile.tileInfo.roadParts[i].GetPositionAlpha(0f, 0f));

          nextPartRotation = currentCurveDegrees;
        }
      }
      return result;
    }

    /// <summary>
    /// Ensures that all clusters until the tile at roadMax are spawned
    /// </summary>
    public void SpawnClusters(float roadMax, int skip = 0)
    {
      if (mWorldTile == null)
        return;

      float worldStart = mStartPosition;
      WorldTileCluster[] clusters = mWorldTile.clusters;
      // skip is only clamped, not used for spawning.
      if (skip > mSpawnedClusters)
      {
        skip = mSpawnedClusters;
      }
      // Clusters are expected in order of start position; each spawned one is reparented to this
      // instance and never spawned again.
      for (int i=mSpawnedClusters; i<clusters.Length; i++)
      {
        WorldTileCluster cluster = clusters[i];
        if (roadMax >= (worldStart + cluster.StartPos))
        {
          // cluster needs to be spawned
          cluster.transform.SetParent(this.transform, false);
          mSpawnedClusters = i + 1;
        }
      }
      float nextClusterEnd = worldStart;
      if (mSpawnedClusters < clusters.Length)
      {
        nextClusterEnd = nextClusterEnd + (clusters[mSpawnedClusters].StartPos + clusters[mSpawnedClusters].Length);
      }
    }

  }

}
