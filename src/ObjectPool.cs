using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Base for pools that are also singletons. An object is in exactly one of the spawned or despawned
/// lists, and its active state matches the list it is in.
/// </summary>
public abstract class ObjectPool<T> : SingletonObject<T>, IObjectPool where T : MonoBehaviour {
    // List of all objects that we're having 'out' as of the moment
    private List<PoolableUnityObject> mSpawned = new List<PoolableUnityObject>();

    private List<PoolableUnityObject> mDespawned = new List<PoolableUnityObject>();

    protected abstract PoolableUnityObject CreateObjectInstance();

    public bool limitInstances;
    public bool limitFifo;
    public int limitAmount = 32;
    public int preloadAmount;

    /// <summary>
    /// Registering in Start and not Awake means the shared list only holds pools that have started.
    /// </summary>
    private void Start () {
        // Register in the list of object pools
        ObjectPools.objectPools.Add(this);
        
        Prewarm();
    }

    private void Prewarm () {
        while (mDespawned.Count < preloadAmount) {
            var obj = CreateObjectInstance();
            obj._SetPool (this);
            obj.transform.SetParent (transform, false);
            obj.gameObject.SetActive (false);
            mDespawned.Add (obj);
        }
    }
    // Takes an available instance and places it in the world as a visible object
    //  If there is no instance available, it will instantiate a new one
    protected PoolableUnityObject SpawnObject () {
        if (limitInstances && mSpawned.Count >= limitAmount) {
            // With FIFO enabled, the oldest spawned object is recycled to make room. A limit of 1
            // or less never recycles, and the spawn returns null.
            if (limitFifo && limitAmount > 1) {
                var oldestObj = mSpawned[0];

                // Immediately despawn
                DespawnObject (oldestObj);
            } else {
                // The requested object is missing, but we're not creating more because of the instance limit
                return null;
            }
        }

        // Now, pop the top available instance and return it
        PoolableUnityObject obj = null;

        // Skips entries that are null, such as pooled objects that were destroyed elsewhere.
        while (mDespawned.Count > 0 && obj == null) {
            obj = mDespawned[0];
            mDespawned.RemoveAt (0);
        }

        if (obj != null) {
            obj.gameObject.SetActive (true);
        } else {
            obj = CreateObjectInstance();
            obj._SetPool (this);
            obj.transform.SetParent (transform, false);
        }

        // Now broadcast to everyone that this instance is spawning
        obj.BroadcastMessage ("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
        mSpawned.Add (obj);

        return obj;
    }

    // Despawn a particular object, putting it at the backmost of the available instances rack and sends
    //  the "OnDespawned" message to components who care.
    public void DespawnObject (PoolableUnityObject obj) {
        if (obj == null) {
            return;
        }

        // Despawned twice (a pool's DespawnAll, then the owner's own despawn): it stays available and hidden.
        if (!mSpawned.Remove (obj)) {
            obj.gameObject.SetActive (false);
            return;
        }
        mDespawned.Add (obj);

        obj.BroadcastMessage ("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
        obj.gameObject.SetActive (false);
    }

    // Despawn all on the field. These objects will be able to be recycled 
    public void DespawnAll () {
        for (int i = 0; i < mSpawned.Count; ++i) {
            var o = mSpawned[i];

            mDespawned.Add (o);
            o.BroadcastMessage ("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            o.gameObject.SetActive (false);
        }

        mSpawned.Clear();
    }
}
