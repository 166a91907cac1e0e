using UnityEngine;

namespace RoadSystem
{
public struct RoadPartProxy
{
  private readonly RoadPart mPart;
  private readonly WorldTileInstance mTileInstance;
  public RoadPartProxy(RoadPart part, WorldTileInstance instance)
  {
    mPart = part;
    mTileInstance = instance;
  }

  /// <summary>
  /// returns a valid proxy at roadPos, where (roadPos - floor(startPos)) is as small as possible
  /// if clampToExisting is true, the proxy is guaranteed to be valid
  /// </summary>
  public static RoadPartProxy FindRoadPart(WorldTileInstance instance, float roadPos, bool clampToExisting)
  {
    if (instance == null)
    {
      return RoadPartProxy.Null;
    }
    // search backwards until we find the part
    while (roadPos < instance.StartPosition)
    {
      // when we arrive at the beginning, return the first part
      if (instance.Previous == null)
      {
        return (clampToExisting ? instance.FirstRoadPart : RoadPartProxy.Null);
      }
      instance = instance.Previous;
    }
    // search forward until we find the part
    while (roadPos >= instance.EndPosition)
    {
      // when we arrive at the end, return the last part
      if (instance.Next == null)
      {
        return (clampToExisting ? instance.LastRoadPart : RoadPartProxy.Null);
      }
      instance = instance.Next;
    }

    // Tile parts start at 0, so roadPos is shifted into tile-local space.
    RoadPart part = RoadPart.FindPart(instance.RoadParts, roadPos - instance.StartPosition);
    return new RoadPartProxy(part, instance);
  }

	public static readonly RoadPartProxy Null = new RoadPartProxy(null, null);

	/// <summary>
	/// roadPos is in global road space; the result is in world space when a tile is set, else in
	/// the part's local space.
	/// </summary>
	public Vector3 GetPosition(float roadPos, float roadX)
  {
    // offset position, so that we start at zero insted of our start position
    float posOffset = roadPos;
    if (mTileInstance != null)
      posOffset -= mTileInstance.StartPosition;

    Vector3 result = mPart.GetPosition(posOffset, roadX);
    // transform the given position by the result
    if (mTileInstance != null)
      result = mTileInstance.TransformPoint(result);

    return result;
  }

  /// <summary>
  /// Crosses into the first part of the next tile at the end of this tile's chain; a missing next
  /// tile gives a proxy with a null part.
  /// </summary>
  public RoadPartProxy Next
  {
    get
    {
      if (mPart == null || mTileInstance == null)
        return RoadPartProxy.Null;

      RoadPart nextPart = mPart.Next;
      if (nextPart == null && mTileInstance.Next != null)
      {
        return mTileInstance.Next.FirstRoadPart;
      }
      else // return our only feasible answer ... if there is none, it was invalid anyway ...
      {
        return new RoadPartProxy(nextPart, mTileInstance);
      }
    }
  }

  public RoadPartProxy Previous
  {
    get
    {
      if (mPart == null || mTileInstance == null)
        return RoadPartProxy.Null;

      RoadPart prevPart = mPart.Previous;
      if (prevPart == null && mTileInstance.Previous != null)
      {
        return mTileInstance.Previous.LastRoadPart;
      }
      else // return our only feasible answer ... if there is none, it was invalid anyway ...
      {
        return new RoadPartProxy(prevPart, mTileInstance);
      }
    }
  }
}

}
