// Stand-in for PoolManager's PathologicalGames.PoolManager: the registry of live SpawnPools by pool name.
using System.Collections.Generic;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
    }

    /// <summary>Pools by name; a SpawnPool adds itself on Awake and leaves on OnDestroy.</summary>
    public class SpawnPoolsDict
    {
        readonly Dictionary<string, SpawnPool> mPools = new Dictionary<string, SpawnPool>();

        public SpawnPool this[string poolName]
        {
            get
            {
                SpawnPool pool;
                if (!mPools.TryGetValue(poolName, out pool))
                    throw new KeyNotFoundException("No SpawnPool named '" + poolName + "'");
                return pool;
            }
        }

        internal void Add(SpawnPool pool) { mPools[pool.poolName] = pool; }

        internal void Remove(SpawnPool pool)
        {
            SpawnPool registered;
            if (mPools.TryGetValue(pool.poolName, out registered) && registered == pool)
                mPools.Remove(pool.poolName);
        }
    }
}
