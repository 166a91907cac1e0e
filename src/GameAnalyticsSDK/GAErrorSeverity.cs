/*
 * Severity levels for reported errors, numbered 1 (Debug) to 5 (Critical), with no member for 0.
 */
namespace GameAnalyticsSDK
{
	public enum GAErrorSeverity
	{
		Debug = 1,
		Info = 2,
		Warning = 3,
		Error = 4,
		Critical = 5
	}
}
