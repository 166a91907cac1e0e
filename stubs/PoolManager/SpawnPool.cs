// Stand-in for PoolManager's SpawnPool: spawns prefab instances under itself and keeps despawned ones for reuse.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public class SpawnPool : MonoBehaviour
    {
        /// <summary>Name in PoolManager.Pools; the GameObject's name when left empty.</summary>
        public string poolName = "";
        /// <summary>Seconds after which a spawned particle effect is despawned again.</summary>
        public float maxParticleDespawnTime = 60f;

        // Despawned instances per prefab, ready for reuse.
        readonly Dictionary<Transform, Stack<Transform>> mIdle = new Dictionary<Transform, Stack<Transform>>();
        // Every instance this pool made -> its prefab.
        readonly Dictionary<Transform, Transform> mPrefabOf = new Dictionary<Transform, Transform>();
        // Spawned (live) instances -> the serial of their current spawn.
        readonly Dictionary<Transform, int> mSpawned = new Dictionary<Transform, int>();
        int mSerial;

        void Awake()
        {
            if (string.IsNullOrEmpty(poolName)) poolName = name;
            PoolManager.Pools.Add(this);
        }

        void OnDestroy()
        {
            PoolManager.Pools.Remove(this);
        }

        /// <summary>Spawns at the prefab's own position and rotation.</summary>
        public Transform Spawn(Transform prefab)
        {
            return Spawn(prefab, prefab.position, prefab.rotation);
        }

        /// <summary>Reuses a despawned instance of the prefab, or instantiates a new one under the pool;
        /// the instance is activated and gets OnSpawned(this).</summary>
        public Transform Spawn(Transform prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = null;
            Stack<Transform> idle;
            if (mIdle.TryGetValue(prefab, out idle))
            {
                // Instances destroyed while despawned are skipped.
                while (inst == null && idle.Count > 0)
                    inst = idle.Pop();
            }

            if (inst == null)
            {
                GameObject obj = (GameObject)Object.Instantiate(prefab.gameObject, pos, rot);
                inst = obj.transform;
                inst.parent = transform;
                mPrefabOf[inst] = prefab;
                if (!obj.activeSelf) obj.SetActive(true);
            }
            else
            {
                inst.position = pos;
                inst.rotation = rot;
                inst.gameObject.SetActive(true);
            }

            mSpawned[inst] = ++mSerial;
            inst.gameObject.BroadcastMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
            return inst;
        }

        /// <summary>Spawns the emitter's object, starts it emitting and despawns it after maxParticleDespawnTime.</summary>
        public ParticleEmitter Spawn(ParticleEmitter prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = Spawn(prefab.transform, pos, rot);
            ParticleEmitter emitter = inst.GetComponent<ParticleEmitter>();
            emitter.Emit();
            StartCoroutine(DespawnParticles(inst, mSpawned[inst]));
            return emitter;
        }

        /// <summary>Spawns the particle system's object, plays it and despawns it after maxParticleDespawnTime.</summary>
        public ParticleSystem Spawn(ParticleSystem prefab, Vector3 pos, Quaternion rot)
        {
            Transform inst = Spawn(prefab.transform, pos, rot);
            ParticleSystem system = inst.GetComponent<ParticleSystem>();
            system.Play();
            StartCoroutine(DespawnParticles(inst, mSpawned[inst]));
            return system;
        }

        IEnumerator DespawnParticles(Transform inst, int serial)
        {
            yield return new WaitForSeconds(maxParticleDespawnTime);
            // Only if it is still the same spawn (not despawned and spawned again meanwhile).
            int current;
            if (inst != null && mSpawned.TryGetValue(inst, out current) && current == serial)
                Despawn(inst);
        }

        /// <summary>Sends OnDespawned(this), deactivates the instance and keeps it under the pool for reuse.</summary>
        public void Despawn(Transform inst)
        {
            if (!mSpawned.Remove(inst))
            {
                Debug.LogWarning("SpawnPool " + poolName + ": " + inst.name + " is not spawned by this pool");
                return;
            }
            inst.gameObject.BroadcastMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
            inst.gameObject.SetActive(false);
            if (inst.parent != transform) inst.parent = transform;

            Transform prefab = mPrefabOf[inst];
            Stack<Transform> idle;
            if (!mIdle.TryGetValue(prefab, out idle))
                mIdle[prefab] = idle = new Stack<Transform>();
            idle.Push(inst);
        }

        public void DespawnAll()
        {
            foreach (Transform inst in new List<Transform>(mSpawned.Keys))
            {
                if (inst == null) mSpawned.Remove(inst);
                else Despawn(inst);
            }
        }
    }
}
