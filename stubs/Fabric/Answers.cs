// Stand-in for Fabric's Answers kit: prints each event it is sent.
using System.Collections.Generic;

namespace Fabric.Answers
{
    /// <summary>
    /// These methods only print; the real Answers kit sends each event to Fabric's servers.
    /// </summary>
    public class Answers
    {
        public static void LogLevelStart(string level, Dictionary<string, object> customAttributes)
        {
            System.Console.WriteLine("[analytics] Answers.LogLevelStart " + level + UnityEngine.Analytics.Analytics.Format(customAttributes));
        }

        public static void LogLevelEnd(string level, double score, bool success, Dictionary<string, object> customAttributes)
        {
            System.Console.WriteLine("[analytics] Answers.LogLevelEnd " + level + " score=" + score + " success=" + success
                + UnityEngine.Analytics.Analytics.Format(customAttributes));
        }

        public static void LogCustom(string eventName, Dictionary<string, object> customAttributes)
        {
            System.Console.WriteLine("[analytics] Answers.LogCustom " + eventName + UnityEngine.Analytics.Analytics.Format(customAttributes));
        }
    }
}
