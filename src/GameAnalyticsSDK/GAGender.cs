/*
 * Gender values numbered from 1, so the default value 0 names no member.
 */
namespace GameAnalyticsSDK
{
	public enum GAGender
	{
		Male = 1,
		Female = 2
	}
}
