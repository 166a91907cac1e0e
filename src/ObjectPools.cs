using System.Collections.Generic;

/// <summary>
/// Holds every started pool so everything spawned can be cleared in one call. Pools are never
/// removed from the list.
/// </summary>
public static class ObjectPools {
    private static List<IObjectPool> msObjectPools = new List<IObjectPool>();

    // List of all registered object pools
    public static List<IObjectPool> objectPools {
        get { return msObjectPools; }
    }

    // Immediately despawn all objects in all object pools
    public static void DespawnAll () {
        for (var i = 0; i < msObjectPools.Count; ++i) {
            var pool = msObjectPools[i];

            // Null entries are skipped, and so are pools destroyed with their scene (Unity's null check).
            if (pool as UnityEngine.Object != null) {
                pool.DespawnAll();
            }
        }
    }
}
