// Stand-in for UnityEngine's PlayerPrefs: ints and strings kept in a JSON file (env UNITY_PLAYERPREFS, else ./playerprefs.json).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        /// <summary>Values by key: int or string. Null until first use.</summary>
        static Dictionary<string, object> sValues;

        static string FilePath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PLAYERPREFS");
                return string.IsNullOrEmpty(path) ? "playerprefs.json" : path;
            }
        }

        /// <summary>Loads the file on first use: {"key": 5, "other": "text"}.</summary>
        static Dictionary<string, object> Values
        {
            get
            {
                if (sValues != null)
                    return sValues;
                sValues = new Dictionary<string, object>();
                if (File.Exists(FilePath))
                {
                    using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(FilePath)))
                    {
                        foreach (JsonProperty p in doc.RootElement.EnumerateObject())
                        {
                            // Integers and strings are the only values kept; other JSON numbers
                            // are dropped on load, while Unity's PlayerPrefs also stores floats.
                            if (p.Value.ValueKind == JsonValueKind.String)
                                sValues[p.Name] = p.Value.GetString();
                            else if (p.Value.ValueKind == JsonValueKind.Number && p.Value.TryGetInt32(out int i))
                                sValues[p.Name] = i;
                        }
                    }
                }
                return sValues;
            }
        }

        public static int GetInt(string key, int defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value) { Values[key] = value; }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue)
        {
            return Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value) { Values[key] = value ?? ""; }

        public static bool HasKey(string key) { return Values.ContainsKey(key); }

        /// <summary>Writes the file (only once something was read or set).</summary>
        public static void Save()
        {
            // Writing happens only when Save is called; Unity's PlayerPrefs also writes on its own
            // when the application quits.
            if (sValues == null)
                return;
            using (FileStream stream = File.Create(FilePath))
            using (Utf8JsonWriter w = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true }))
            {
                w.WriteStartObject();
                foreach (KeyValuePair<string, object> kv in sValues)
                {
                    if (kv.Value is int i)
                        w.WriteNumber(kv.Key, i);
                    else
                        w.WriteString(kv.Key, (string)kv.Value);
                }
                w.WriteEndObject();
            }
        }
    }
}
