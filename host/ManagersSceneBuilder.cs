using PathologicalGames;
using UnityEngine;

namespace Host
{
    /// <summary>
    /// The managers scene that GameDataManager.CreateManagersAndSpawnPools loads additively, once: the persistent
    /// SpawnPools with the pools src asks for by name, the TimeManager (GameSceneManager.Awake needs it), and the
    /// transition and rewarded video controller (host/PauseAndVideoParts.cs).
    /// </summary>
    public static class ManagersSceneBuilder
    {
        /// <summary>The PoolManager pools, by the names src asks for (Autobahn, AutobahnPart, SpawnPools, the text effects).</summary>
        static readonly string[] kPools = { "Bahn", "Vehicles", "Collectables", "Vegetation", "Decor", "Shuriken", "Particles", "Text" };

        public static void Build()
        {
            GameObject pools = Make.Object("SpawnPools", null, typeof(SpawnPools));
            foreach (string name in kPools)
                Make.Object(name, pools.transform, typeof(SpawnPool)).GetComponent<SpawnPool>().Set("poolName", name);

            Make.Object("TimeManager", null, typeof(TimeManager));
            PauseAndVideoParts.AddToManagers();
        }
    }
}
