using UnityEngine;

public class GameDataLoader : MonoBehaviour
{
    [SerializeField] private GameDataManager m_GameData;
    [SerializeField] private bool m_SpawnPools;

    /// <summary>
    /// Activates the assigned game data; turn on pool creation only if nothing else in the scene
    /// creates pools, or a second empty pool appears.
    /// </summary>
    void Awake()
    {
        if(m_GameData != null)
        {
            m_GameData.MakeActive();
            // MediaCenter already creates a pool, so spawning pools here can be switched off to avoid a second empty pool
            if(m_SpawnPools)
                m_GameData.CreateManagersAndSpawnPools();
        }

        // Self-destruct outside the editor.
        if (Application.isEditor == false)
            Destroy(gameObject);
    }
}
