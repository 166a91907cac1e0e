/*
 * Resource flow direction, Source or Sink, numbered 1 and 2, leaving 0 unnamed.
 */
namespace GameAnalyticsSDK
{
	public enum GAResourceFlowType
	{
		Source = 1,
		Sink = 2
	}
}
