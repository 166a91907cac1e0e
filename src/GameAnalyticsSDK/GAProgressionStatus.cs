/*
 * Progression stages Start, Complete and Fail, numbered 1 to 3, leaving 0 unnamed.
 */
namespace GameAnalyticsSDK
{
	public enum GAProgressionStatus
	{
		Start = 1,
		Complete = 2,
		Fail = 3
	}
}
