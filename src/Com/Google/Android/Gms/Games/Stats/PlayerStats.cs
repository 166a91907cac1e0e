/*
 * Getter-only interface for player statistics, returning floats for session length, probabilities,
 * percentiles and 28-day spend, and ints for day, purchase and session counts.
 */
namespace Com.Google.Android.Gms.Games.Stats
{
	 public interface PlayerStats
	{
		 float getAverageSessionLength();
		 float getChurnProbability();
		 int getDaysSinceLastPlayed();
		 int getNumberOfPurchases();
		 int getNumberOfSessions();
		 float getSessionPercentile();
		 float getSpendPercentile();
		 float getSpendProbability();
		 float getHighSpenderProbability();
		 float getTotalSpendNext28Days();
	}
}
