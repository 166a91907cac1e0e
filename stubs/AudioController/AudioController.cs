// Stand-in for the audio toolkit's AudioController: Play prints the audio id it would play.
using UnityEngine;

public class AudioController : MonoBehaviour
{
    public static void Play(string audioID) { Print(audioID); }

    public static void Play(string audioID, float volume, float delay, float startTime) { Print(audioID); }

    public static void Play(string audioID, Transform parentObj) { Print(audioID); }

    public static void Play(string audioID, Transform parentObj, float volume, float delay, float startTime) { Print(audioID); }

    public static void Play(string audioID, Vector3 worldPosition) { Print(audioID); }

    public static void Play(string audioID, Vector3 worldPosition, Transform parentObj) { Print(audioID); }

    /// <summary>
    /// Every overload here ignores all arguments but audioID and only prints it, whereas the audio
    /// toolkit plays the sound with these settings.
    /// </summary>
    public static void Play(string audioID, Vector3 worldPosition, Transform parentObj, float volume, float delay, float startTime) { Print(audioID); }

    static void Print(string audioID)
    {
        System.Console.WriteLine("[sound] " + audioID);
    }
}
