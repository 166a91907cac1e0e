/*
 * Holds shared car sound and effect settings as an asset, reached through the game data manager's
 * active instance. Its main logic picks a crash sound from the impact force.
 */
using UnityEngine;
using UnityEngine.Audio;

[CreateAssetMenu]
public class CarGlobals : ScriptableObject
{
    public static CarGlobals Active
    {
        get
        {
            // Resolved through the GameDataManager singleton on every access, so it always returns
            // whichever asset that manager currently references.
            var gameData = SingletonDataObject<GameDataManager>.Active;
            return gameData.carGlobals;
        }
    }

    [System.Serializable]
    public struct CrashSound
    {
        public float minForce;
        public string audioId;
    }

    [SerializeField]
    CrashSound[] m_CrashSounds;

    [SerializeField]
    string m_PlayerCrashSound;

    [SerializeField]
    ParticleEmitter m_Sparks;

    [SerializeField]
    AudioMixerGroup m_EngineAudioMixerGroup;

    public string playerCrashSound
    {
        get { return m_PlayerCrashSound;  }
    }

    public ParticleEmitter sparks
    {
        get { return m_Sparks; }
    }

    public AudioMixerGroup engineAudioMixerGroup
    {
        get { return m_EngineAudioMixerGroup; }
    }

    public void PlayCrashSound(Vector3 position, float force)
    {
        if (m_CrashSounds == null)
            return;

        string audioId = null;
        // Entries are expected in ascending minForce order: the loop keeps the last entry whose
        // minForce is at or below the force and stops at the first one above it. With minForce 0,
        // 10, 50 and force 20, the second entry's audioId is played.
        for (int n = m_CrashSounds.Length, i = 0; i < n; ++i)
        {
            CrashSound crashSound = m_CrashSounds[i];
            if (force < crashSound.minForce)
                break;

            audioId = crashSound.audioId;
        }

        // No sound plays when even the first entry needs more force, or when the chosen entry has
        // no id.
        if (!string.IsNullOrEmpty(audioId))
            AudioController.Play(audioId, position);
    }
}
