// Stand-in for UnityEngine's Debug: log lines go to standard output; drawing helpers draw nothing.
using System;

namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(Text(message)); }

        public static void Log(object message, Object context) { Log(message); }

        public static void LogWarning(object message) { Console.WriteLine("[warning] " + Text(message)); }

        public static void LogError(object message) { Console.WriteLine("[error] " + Text(message)); }

        public static void LogException(Exception exception) { Console.WriteLine("[exception] " + exception); }

        /// <summary>Scene-view debug line; nothing is drawn here.</summary>
        public static void DrawLine(Vector3 start, Vector3 end) { }

        static string Text(object message) { return message == null ? "Null" : message.ToString(); }
    }
}
