/*
 * Reads and writes one string in Unity PlayerPrefs under the key fixed at construction.
 */
using UnityEngine;

public class PlayerPrefsSaveProvider : ILocalSaveProvider
{
    private string mPlayerPrefsKey;

    public PlayerPrefsSaveProvider(string key)
    {
        mPlayerPrefsKey = key;
    }

    public string ReadData()
    {
        return PlayerPrefs.GetString(mPlayerPrefsKey);
    }

    public void WriteData(string data)
    {
        PlayerPrefs.SetString(mPlayerPrefsKey, data);
    }
}
