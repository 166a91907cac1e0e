using System.Collections.Generic;

namespace RoadSystem
{
  /// <summary>
  /// A road that runs through the same list of parts numRounds times.
  /// </summary>
  public class CircularRoadSystem : IRoadSystem
  {
    private List<RoadPartInfo> mRoadParts;
    private int mNumRounds;

    public CircularRoadSystem(List<RoadPartInfo> roadParts, int numRounds)
    {
      mRoadParts = roadParts;
      mNumRounds = numRounds;
    }
  }

}
