// Stand-in for Fabric's Crashlytics kit: prints the keys and exceptions it is sent.
using System.Diagnostics;

namespace Fabric.Crashlytics
{
    public class Crashlytics
    {
        public static void SetKeyValue(string key, string value)
        {
            System.Console.WriteLine("[analytics] Crashlytics.SetKeyValue " + key + "=" + value);
        }

        /// <summary>
        /// stackTrace is ignored here; real Crashlytics sends it with the exception report.
        /// </summary>
        public static void RecordCustomException(string name, string reason, string stackTrace)
        {
            System.Console.WriteLine("[analytics] Crashlytics.RecordCustomException " + name + ": " + reason);
        }

        public static void RecordCustomException(string name, string reason, StackTrace stackTrace)
        {
            System.Console.WriteLine("[analytics] Crashlytics.RecordCustomException " + name + ": " + reason);
        }
    }
}
