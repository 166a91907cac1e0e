using System.Collections.Generic;

namespace RoadSystem
{
  /// <summary>
  /// A road that runs through the same list of parts again and again. The parts of numRounds rounds
  /// are chained one after another, so each round starts where the previous one ends.
  /// </summary>
  public class CircularRoadSystem : IRoadSystem
  {
    private RoadPart[] mRoadParts;

    public CircularRoadSystem(List<RoadPartInfo> roadParts, int numRounds)
    {
      RoadPartInfo[] rounds = new RoadPartInfo[roadParts.Count * numRounds];
      for (int i=0; i<rounds.Length; i++)
      {
        rounds[i] = roadParts[i % roadParts.Count];
      }
      // null when there are no parts, as CreateRoadParts gives it
      mRoadParts = RoadPart.CreateRoadParts(rounds);
    }
  }

}
