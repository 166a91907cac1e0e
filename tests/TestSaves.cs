using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using UnityEngine;

namespace Tests
{
    /// <summary>
    /// What the test files share: reading what the program printed, a player's save written into a run's PlayerPrefs
    /// file before it starts and the player data read back from it (both with the game's own container), and the
    /// in-process start of the player data.
    /// </summary>
    static class TestSaves
    {
        /// <summary>
        /// The in-process tests use PlayerPrefs, which writes its file: keep it out of the working folder. Set once as
        /// the test assembly loads, before any test runs (each host run names its own file).
        /// </summary>
        [ModuleInitializer]
        internal static void KeepPlayerPrefsOutOfTheWorkingFolder()
        {
            if (Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS") == null)
                Environment.SetEnvironmentVariable("UNITY_PLAYERPREFS", Path.Combine(Path.GetTempPath(), "tests-" + Guid.NewGuid().ToString("N") + ".json"));
        }

        /// <summary>The player data asset as a start enables it: it loads the save in PlayerPrefs.</summary>
        public static PlayerData Boot()
        {
            return ScriptableObject.CreateInstance<PlayerData>();
        }

        /// <summary>What came back from the n-th "screen" command (0: from the start) up to the next one: that screen's
        /// lines, then what the commands after it printed.</summary>
        public static string Part(string output, int n)
        {
            return output.Split("> screen\n")[n];
        }

        /// <summary>The last number the pattern's group catches (digits with thousands commas).</summary>
        public static long Number(string output, string pattern)
        {
            return long.Parse(Regex.Matches(output, pattern).Last().Groups[1].Value.Replace(",", ""), CultureInfo.InvariantCulture);
        }

        /// <summary>The commands of the parts, one after the other.</summary>
        public static string[] Commands(params string[][] parts)
        {
            return parts.SelectMany(p => p).ToArray();
        }

        /// <summary>A container of the game's own on a device of the tests, storing in memory.</summary>
        public static PlayerDataContainer Container()
        {
            return new PlayerDataContainer(new OtherDevice(), new MemorySaveProvider());
        }

        /// <summary>A save of the player from another device, in the game's own format; fill makes and sets its entries.</summary>
        public static string Save(Action<PlayerDataContainer> fill)
        {
            PlayerDataContainer data = Container();
            fill(data);
            return Convert.ToBase64String(data.SaveToBinary());
        }

        /// <summary>A save of a player who earned these coins on another device.</summary>
        public static string SaveWithCoins(long coins)
        {
            return Save(data => new PlayerBalance(data, "Coins", 0).CreditAmount(coins));
        }

        /// <summary>The run's PlayerPrefs file holds these values when the program starts (a save under
        /// GameGlobals.playerDataPrefsKey).</summary>
        public static HostRun WithPrefs(this HostRun run, Dictionary<string, string> prefs)
        {
            JsonObject json = new JsonObject();
            foreach (KeyValuePair<string, string> pair in prefs)
                json[pair.Key] = pair.Value;
            File.WriteAllText(run.PrefsFile, json.ToJsonString());
            return run;
        }

        /// <summary>The run's PlayerPrefs file as the program wrote it.</summary>
        public static JsonObject Prefs(HostRun run)
        {
            return JsonNode.Parse(File.ReadAllText(run.PrefsFile)).AsObject();
        }

        /// <summary>A value the program stored in PlayerPrefs.</summary>
        public static string SavedPref(HostRun run, string key)
        {
            return Prefs(run)[key]?.ToString();
        }

        /// <summary>Loads the player data the program saved into a container whose entries were made first.</summary>
        public static bool LoadSave(this PlayerDataContainer data, HostRun run)
        {
            return data.LoadFromBase64((string)Prefs(run)[GameGlobals.playerDataPrefsKey]);
        }

        /// <summary>The statistic as the program saved it.</summary>
        public static long SavedStatistic(HostRun run, string statistic)
        {
            PlayerDataContainer data = Container();
            PlayerStatistic value = new PlayerStatistic(data, statistic, 0);
            data.LoadSave(run);
            return value.TotalValue;
        }

        sealed class OtherDevice : IDeviceManager
        {
            public string GetDeviceId() { return "other"; }
            public string ForceDeviceChange() { return "other"; }
            public long GetTicks() { return DateTime.UtcNow.Ticks; }
        }
    }
}
