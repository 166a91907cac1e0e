using System;
using System.Globalization;
using UnityEngine;
using UniRx;

/// <summary>
/// Keeps the plain properties of PlayerData (its ReactiveProperty fields and the ones looked up by
/// name, such as "AchProgress.x") in PlayerPrefs, one text entry per property under "vault." +
/// name. String sets are stored joined by ','.
/// </summary>
public static class PlayerVault
{
	static readonly string ksPrefsPrefix = "vault.";
	static readonly char ksSeparator = ',';

	/// <summary>
	/// Throws for an empty key or one holding the set separator, which would split it on reload.
	/// </summary>
	public static void CheckKey(string key)
	{
		if (string.IsNullOrEmpty(key) || key.IndexOf(ksSeparator) >= 0)
		{
			throw new ArgumentException("Illegal vault key: " + key);
		}
	}

	/// <summary>
	/// A property that starts from the stored value, or from the default when nothing (or nothing
	/// readable) is stored, and stores every later change.
	/// </summary>
	public static ReactiveProperty<T> Load<T>(string name, T defaultValue)
	{
		string prefsKey = ksPrefsPrefix + name;
		T value = defaultValue;
		if (PlayerPrefs.HasKey(prefsKey))
		{
			try
			{
				value = (T)Parse(typeof(T), PlayerPrefs.GetString(prefsKey));
			}
			catch (Exception ex)
			{
				Debug.LogException(ex);
			}
		}

		var property = new ReactiveProperty<T>(value);
		property.SkipLatestValueOnSubscribe().Subscribe(newValue => Store(prefsKey, newValue));
		return property;
	}

	/// <summary>
	/// Flushes PlayerPrefs to disk; with synchronizePlayerData the balances, statistics and
	/// unlocks of PlayerData are saved first as well.
	/// </summary>
	public static void Save(bool synchronizePlayerData)
	{
		if (synchronizePlayerData)
		{
			PlayerData.Instance.Synchronize();
		}
		PlayerPrefs.Save();
	}

	static object Parse(Type type, string text)
	{
		if (type == typeof(string[]))
		{
			return text.Length == 0 ? null : text.Split(ksSeparator);
		}
		if (type == typeof(string))
		{
			return text;
		}
		// long, int and bool
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A null or empty set and a null string are stored as "", and read back as a null set and an
	/// empty string.
	/// </summary>
	static void Store(string prefsKey, object value)
	{
		var entries = value as string[];
		PlayerPrefs.SetString(prefsKey, entries != null ? string.Join(ksSeparator.ToString(), entries) : Convert.ToString(value, CultureInfo.InvariantCulture));
	}
}
