using PathologicalGames;
using UnityEngine;
using System;
using UniRx;

/// <summary>
/// Single shared pool holder kept across scene loads.
/// </summary>
public class SpawnPools : MonoBehaviour {
    private static ReactiveProperty<SpawnPools> msActive = new ReactiveProperty<SpawnPools>();

    public static SpawnPools Active {
        get {
            return msActive.Value;
        }
    }

    /// <summary>
    /// Emits the first non-null instance and completes, so subscribers made before Awake still get
    /// it.
    /// </summary>
    public static IObservable<SpawnPools> Instance {
        get {
            return msActive.Where(instance => instance != null).First();
        }
    }

    void Awake() {
        // A duplicate from reloading a scene destroys itself and leaves the first instance
        // registered.
        if(msActive.Value != null) {
            Debug.LogError("Spawn pools created multiple times!");
            GameObject.Destroy(this.gameObject);
            return;
        }
        
        msActive.Value = this;

        DontDestroyOnLoad(this.gameObject);
    }

	// Use this for initialization
	void Start () {
		//need to increase max time on shuriken related effects since they can be really slow depending on the visible filters on them
        PoolManager.Pools["Shuriken"].maxParticleDespawnTime = 10;
	}

    void OnDestroy() {
        // Only the registered instance clears the slot, so a destroyed duplicate does not unset
        // it.
        if(msActive.Value == this)
            msActive.Value = null;
    }
}
