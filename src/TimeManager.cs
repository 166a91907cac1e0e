/*
 * Pauses the game by setting Time.timeScale to zero while any lock is held, and back to one when
 * none remain. Locks are made through CreateLock on the surviving instance. LockTime on a lock
 * raises the shared count and registers it, Unlock lowers it, and named locks reuse one lock per
 * name. Each LateUpdate, using unscaled time, advances every held lock and releases those whose
 * timeout passes or whose alive check returns false. When muteSounds is set and no
 * AudioVolumeController is active, the listener volume follows the pause.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeManager : MonoBehaviour {
    public class Lock {
        public delegate bool AliveCheckDelegate ();
        public float aliveCheckInterval;
        public float timeout;
        public AliveCheckDelegate aliveCheckDelegate;

        private TimeManager mManager;
        private bool mLocked;
        private float mTime;
        private float mIntervalTime;

        internal Lock (TimeManager manager) {
            mManager = manager;
            mLocked = false;
            mTime = 0;
            // A negative timeout disables the time limit, which is the default.
            timeout = -1f;
        }

        public bool IsLocked { get { return mLocked; } }

        public bool LockTime () {
            if (mLocked || (mManager == null)) {
                return false;
            }

            mLocked = true;

            mManager._AddLock (this);

            return true;
        }

        public bool Unlock () {
            if ((mManager != null) && mLocked) {
                mManager._UnlockTime(this);
                _Unlock();

                return true;
            }

            return false;
        }

        internal void _Unlock () {
            mLocked = false;
        }

        internal bool _Update (float dt) {
            bool keepAlive = true;

            mTime += dt;
            mIntervalTime += dt;
            // The alive check runs once per interval rather than every frame; with an interval of
            // 1 and frames of 0.25 seconds it runs on every fourth update.
            if (mIntervalTime >= aliveCheckInterval) {
                if (aliveCheckDelegate != null) {
                    keepAlive &= aliveCheckDelegate();
                }

                mIntervalTime = 0;
            }

            if (timeout >= 0) {
                // mTime sums every update's time, so a timeout of 3 with 0.5 second frames ends
                // the lock on the sixth update.
                if (mTime >= timeout) {
                    keepAlive = false;
                }
            }

            return keepAlive;
        }
    }

    public float defaultAliveCheckInterval = 1f;
    public bool muteSounds;
    /// <summary>
    /// The delta time of the last frame.
    /// </summary>
    public static float deltaTime;

    private static TimeManager msInstance;

    private static float mUnscaledSmoothDeltaTime;
    private List<Lock> mLocks = new List<Lock>();
    public Dictionary<string, Lock> mNamedLocks = new Dictionary<string, Lock>();
    
    private int mLockCount = 0;

    public static bool IsPaused {
        get {
            if (msInstance == null) {
                return false;
            }

            return msInstance.mLockCount > 0;
        }
    }
    void Awake () {
        if (msInstance != null) {
            Destroy (gameObject);
            return;
        }

        msInstance = this;
        DontDestroyOnLoad (this);
    }

    void Update () {
        deltaTime = Time.deltaTime;
    }

    public static Lock CreateLock () {
        if (msInstance == null) {
            // A lock needs a live manager, so locks cannot be made before a TimeManager has run
            // Awake.
            throw new UnassignedReferenceException ("TimeManager instance missing");
        }

        Lock l = new Lock(msInstance);
        l.aliveCheckInterval = msInstance.defaultAliveCheckInterval;
        return l;
    }

    public static Lock LockTime () {
        Lock l = CreateLock();

        l.LockTime();

        return l;
    }

    internal void _AddLock (Lock lk) {
        msInstance._LockTime();

        mLocks.Add (lk);
    }

    public static Lock LockTime (string name) {
        if (msInstance == null) {
            throw new UnassignedReferenceException ("TimeManager instance missing");
        }

        if (name == null) {
            return null;
        }

        Lock l = null;
        // An existing lock under the name is returned as it is, so repeated calls with one name
        // add only one to the count.
        msInstance.mNamedLocks.TryGetValue (name, out l);

        if (l == null) {
            l = LockTime();

            msInstance.mNamedLocks[name] = l;
        }

        return l;
    }

    public static bool UnlockTime (string name) {
        if (msInstance == null) {
            throw new UnassignedReferenceException ("TimeManager instance missing");
        }

        Lock l = null;
        msInstance.mNamedLocks.TryGetValue (name, out l);

        if (l == null) {
            return false;
        }

        msInstance.mNamedLocks.Remove (name);

        return l.Unlock();
    }

    void _LockTime () {
        mLockCount++;

        _UpdateLock();
    }

    void _UnlockTime (Lock lk) {
        if (lk != null) {
            mLocks.Remove (lk);
        }
        // Each held lock counts once, so the count reaches zero only after every lock is released.
        mLockCount--;
        
        _UpdateLock();
    }

    void _UpdateLock () {
        if (mLockCount > 0) {
            Time.timeScale = 0f;

            // While an AudioVolumeController is active, the listener volume is left to it.
            if (muteSounds && (AudioVolumeController.Active == null)) {
                AudioListener.volume = 0f;
            }
        } else {
            Time.timeScale = 1f;

            if (muteSounds && (AudioVolumeController.Active == null)) {
                AudioListener.volume = GameSettings.MaxVolume;
            }
        }
    }

    void LateUpdate () {
        // Unscaled: a held lock stops scaled time, so its timeout and alive checks would never come.
        var dt = Time.unscaledDeltaTime;
        // Iterating backwards lets RemoveAt drop the current lock without skipping the rest.
        for (int i = mLocks.Count - 1; i >= 0; --i) {
            if (i >= mLocks.Count) {
                continue;
            }

            var l = mLocks[i];
            if (l != null && l.IsLocked) {
                bool keepAlive = l._Update (dt);

                if (!keepAlive) {
                    l._Unlock();
                    mLocks.RemoveAt (i);
                    _UnlockTime (null); // no need to remove ourselves again
                }
            }
        }
    }
}
