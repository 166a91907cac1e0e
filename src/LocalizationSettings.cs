/*
 * Path, default file and default language code used for localization lookups.
 */
using UnityEngine;

public class LocalizationSettings {

    public static string GENERAL_PATH = "Localization/";
    public static string DEFAULT_LANG_FILE = "Default";

    public static string DEFAULT_LANGUAGE = "en";
}
