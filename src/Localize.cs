using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using UnityEngine;

/// <summary>
/// Looks texts up in plain "key=value" files, one folder per language:
/// Resources/Localization/&lt;language code&gt;/&lt;file&gt;.txt next to the program (paths from
/// LocalizationSettings). Lines starting with '#' are comments, and "\n" in a value is a line break.
/// A key missing in the device language is taken from the default language (English).
/// </summary>
public static class Localize
{
	static readonly Dictionary<string, Dictionary<string, string>> msFiles = new Dictionary<string, Dictionary<string, string>>();
	static string msLanguage;

	/// <summary>
	/// An empty file name means the default file. A key found nowhere gives the key itself when
	/// returnKeyIfMissing is set, else null.
	/// </summary>
	public static string getLocalizedString(string file, string key, bool returnKeyIfMissing)
	{
		if (string.IsNullOrEmpty(file))
			file = LocalizationSettings.DEFAULT_LANG_FILE;

		string text;
		if (GetFile(Language, file).TryGetValue(key, out text)
			|| GetFile(LocalizationSettings.DEFAULT_LANGUAGE, file).TryGetValue(key, out text))
			return text;

		return returnKeyIfMissing ? key : null;
	}

	/// <summary>
	/// Two-letter code of the device language, e.g. "de" for German; the default language when
	/// the name has no known code.
	/// </summary>
	static string Language
	{
		get
		{
			if (msLanguage == null)
			{
				msLanguage = LocalizationSettings.DEFAULT_LANGUAGE;
				string name = Application.systemLanguage.ToString();
				foreach (CultureInfo culture in CultureInfo.GetCultures(CultureTypes.NeutralCultures))
				{
					if (culture.EnglishName == name)
					{
						msLanguage = culture.TwoLetterISOLanguageName;
						break;
					}
				}
			}
			return msLanguage;
		}
	}

	/// <summary>
	/// The texts of one file, read on first use; an absent file gives an empty table.
	/// </summary>
	static Dictionary<string, string> GetFile(string language, string file)
	{
		string path = Path.Combine(AppContext.BaseDirectory, "Resources", LocalizationSettings.GENERAL_PATH + language, file + ".txt");
		Dictionary<string, string> texts;
		if (msFiles.TryGetValue(path, out texts))
			return texts;

		texts = new Dictionary<string, string>();
		if (File.Exists(path))
		{
			foreach (string line in File.ReadAllLines(path))
			{
				int split = line.IndexOf('=');
				if (line.StartsWith("#") || split <= 0)
					continue;
				texts[line.Substring(0, split).Trim()] = line.Substring(split + 1).Trim().Replace("\\n", "\n");
			}
		}
		msFiles.Add(path, texts);
		return texts;
	}
}
