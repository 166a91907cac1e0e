namespace RoadSystem
{
  /// <summary>
  /// Serialized description of one road part. A value type: copies (as in
  /// RoadPart.CreateOptimizedRoadParts) never change the tile's own array.
  /// </summary>
  [System.Serializable]
  public struct RoadPartInfo
  {
    public bool curved;
    /// <summary>
    /// Turn over the whole part in degrees; only read when curved.
    /// </summary>
    public int curveDegree;
    /// <summary>
    /// Length along the road, along the arc for curved parts.
    /// </summary>
    public int length;
  }

}
