// Stand-in for UnityEngine.Social: a local user that signs in on Authenticate; reported progress and scores are kept in memory and printed.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine
{
    public static class Social
    {
        static readonly LocalUser msLocalUser = new LocalUser();
        static readonly Dictionary<string, double> msProgress = new Dictionary<string, double>();
        static readonly Dictionary<string, long> msScores = new Dictionary<string, long>();

        public static ILocalUser localUser { get { return msLocalUser; } }

        /// <summary>Keeps the highest progress (0..100) per achievement; fails while signed out.</summary>
        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = msLocalUser.authenticated;
            if (ok)
            {
                double kept;
                if (!msProgress.TryGetValue(achievementID, out kept) || progress > kept)
                    msProgress[achievementID] = progress;
                Console.WriteLine("[social] ReportProgress " + achievementID + " " + progress + " (kept " + msProgress[achievementID] + ")");
            }
            if (callback != null) callback(ok);
        }

        /// <summary>Keeps the highest score per leaderboard; fails while signed out.</summary>
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = msLocalUser.authenticated;
            if (ok)
            {
                long kept;
                if (!msScores.TryGetValue(board, out kept) || score > kept)
                    msScores[board] = score;
                Console.WriteLine("[social] ReportScore " + board + " " + score + " (best " + msScores[board] + ")");
            }
            if (callback != null) callback(ok);
        }

        /// <summary>Prints the achievements UI: each reported achievement with its kept progress.</summary>
        public static void ShowAchievementsUI()
        {
            Console.WriteLine("[social] achievements: " + List(msProgress));
        }

        /// <summary>Prints the leaderboards UI: each leaderboard with its best score.</summary>
        public static void ShowLeaderboardUI()
        {
            Console.WriteLine("[social] leaderboards: " + List(msScores));
        }

        static string List<T>(Dictionary<string, T> kept)
        {
            if (kept.Count == 0) return "(none)";
            var items = new List<string>();
            foreach (var kv in kept) items.Add(kv.Key + " " + kv.Value);
            return string.Join(", ", items);
        }

        sealed class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                Console.WriteLine("[social] signed in");
                if (callback != null) callback(true);
            }
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public interface ILocalUser
    {
        bool authenticated { get; }
        void Authenticate(Action<bool> callback);
    }
}
