// Stand-in for the GameAnalytics SDK's GameAnalytics: prints each event it is sent.
namespace GameAnalyticsSDK
{
    public class GameAnalytics
    {
        public static void NewDesignEvent(string eventName)
        {
            System.Console.WriteLine("[analytics] GameAnalytics.NewDesignEvent " + eventName);
        }

        /// <summary>flowType is src's GAResourceFlowType (Source/Sink); that enum lives in the game's own
        /// assembly, which this one cannot name, so any enum is taken.</summary>
        public static void NewResourceEvent(System.Enum flowType, string currency, float amount, string itemType, string itemId)
        {
            System.Console.WriteLine("[analytics] GameAnalytics.NewResourceEvent " + flowType + " " + currency + " " + amount
                + " " + itemType + " " + itemId);
        }
    }
}
