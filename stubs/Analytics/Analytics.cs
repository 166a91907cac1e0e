// Stand-in for UnityEngine.Analytics: CustomEvent prints the event with its arguments and reports Ok.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Analytics
{
    public enum AnalyticsResult { Ok, NotInitialized, UnsupportedPlatform }

    public static class Analytics
    {
        public static AnalyticsResult CustomEvent(string customEventName)
        {
            System.Console.WriteLine("[analytics] Analytics.CustomEvent " + customEventName);
            return AnalyticsResult.Ok;
        }

        public static AnalyticsResult CustomEvent(string customEventName, IDictionary<string, object> eventData)
        {
            System.Console.WriteLine("[analytics] Analytics.CustomEvent " + customEventName + Format(eventData));
            return AnalyticsResult.Ok;
        }

        /// <summary>" {a=1, b=x}" for the analytics print lines, empty for no arguments.</summary>
        internal static string Format(IDictionary<string, object> args)
        {
            if (args == null || args.Count == 0) return "";
            return " {" + string.Join(", ", args.Select(kv => kv.Key + "=" + kv.Value)) + "}";
        }
    }
}
