using UnityEngine;

public static class LocalizationExtension
{
	/// <summary>
	/// The text for the key in the given localization file (the default file when none is given);
	/// a key with no text comes back unchanged, so untranslated labels still show something.
	/// </summary>
	public static string l(this string key, string file = null)
	{
		return Localize.getLocalizedString(file, key, true);
	}

	/// <summary>
	/// Languages not written in Latin letters, which the decorative TextMesh Pro fonts cannot show;
	/// their texts go to the plain UI Text instead.
	/// </summary>
	public static bool isCriticalLanguage(this SystemLanguage language)
	{
		switch (language)
		{
			case SystemLanguage.Arabic:
			case SystemLanguage.Belarusian:
			case SystemLanguage.Bulgarian:
			case SystemLanguage.Chinese:
			case SystemLanguage.ChineseSimplified:
			case SystemLanguage.ChineseTraditional:
			case SystemLanguage.Greek:
			case SystemLanguage.Hebrew:
			case SystemLanguage.Japanese:
			case SystemLanguage.Korean:
			case SystemLanguage.Russian:
			case SystemLanguage.Thai:
			case SystemLanguage.Ukrainian:
				return true;
			default:
				return false;
		}
	}
}
