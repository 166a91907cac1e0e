namespace RoadSystem
{
  /// <summary>
  /// A source of road that the Autobahn drives on (Autobahn.roadSystem).
  /// </summary>
  public interface IRoadSystem
  {
  }

}
