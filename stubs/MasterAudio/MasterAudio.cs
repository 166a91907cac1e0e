// Stand-in for Master Audio (old global-namespace version): PlaySound prints the sound it would play.
using UnityEngine;

public class MasterAudio : MonoBehaviour
{
    public enum SoundType { CashSound, FailedSound }

    public static void PlaySound(SoundType sound)
    {
        System.Console.WriteLine("[sound] " + sound);
    }
}
