using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Small helpers for building tables inline, reading decoded JSON tables and turning paths into
/// URLs that WWW can open.
/// </summary>
public static class Utils
{
	/// <summary>
	/// Takes alternating keys and values, e.g. ("Vandal1", 500, "Vandal2", 1000). The keys must be
	/// strings and an odd argument count throws, so a missing value shows up at once.
	/// </summary>
	public static Dictionary<string, object> CreateDictionary(params object[] keysAndValues)
	{
		if (keysAndValues.Length % 2 != 0)
			throw new ArgumentException("CreateDictionary needs a value after every key");

		Dictionary<string, object> dict = new Dictionary<string, object>(keysAndValues.Length / 2);
		for (int i = 0; i < keysAndValues.Length; i += 2)
			dict.Add((string)keysAndValues[i], keysAndValues[i + 1]);
		return dict;
	}

	/// <summary>
	/// A list holding the items in the given order; it can be changed afterwards.
	/// </summary>
	public static IList CreateList(params object[] items)
	{
		return new ArrayList(items);
	}

	/// <summary>
	/// "file://" URL of a local path; a path that already holds a scheme ("jar:file://...") is
	/// returned as it is.
	/// </summary>
	public static string PathToFileUrl(string path)
	{
		if (path.Contains("://"))
			return path;
		return new Uri(Path.GetFullPath(path)).AbsoluteUri;
	}

	/// <summary>
	/// The value of the key when it is a string; null when the key is missing or holds anything else.
	/// </summary>
	public static string GetString(this Dictionary<string, object> dict, string key)
	{
		object value;
		if (dict.TryGetValue(key, out value))
			return value as string;
		return null;
	}

	/// <summary>
	/// The value of the key when it is a string, else defaultValue (as GameVars.GetString does).
	/// </summary>
	public static string GetString(this Hashtable table, string key, string defaultValue)
	{
		string value = table[key] as string;
		return value ?? defaultValue;
	}

	public static bool HasAllKeys(this Hashtable table, params string[] keys)
	{
		foreach (string key in keys)
		{
			if (!table.ContainsKey(key))
				return false;
		}
		return true;
	}
}
