using UnityEngine;

/// <summary>
/// Tracks the pool that created it. Despawn does nothing when the object was not created by a pool.
/// </summary>
public class PoolableUnityObject : MonoBehaviour {
    public void Despawn () {
        if (mPool == null) {
            return;
        }

        // Ask the owner pool to despawn this object
        mPool.DespawnObject (this);
    }

    public void _SetPool (IObjectPool pool) {
        mPool = pool;
    }

    public IObjectPool Pool {
        get { return mPool; }
    }

    private IObjectPool mPool;
}
