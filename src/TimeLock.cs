/*
 * Gives a component one lazily created TimeManager lock to set or clear, and releases it when the
 * component is destroyed.
 */
using UnityEngine;

public class TimeLock : MonoBehaviour {
    TimeManager.Lock mLock;

    public void Lock () {
        if (mLock == null) {
            mLock = TimeManager.CreateLock();
        }

        // Repeat calls while already locked return false without counting again.
        mLock.LockTime();
    }

    public void Unlock () {
        if (mLock != null) {
            mLock.Unlock();
        }
    }

    public void SetLock (bool active) {
        if (active) {
            Lock();
        } else {
            Unlock();
        }
    }

    void OnDestroy () {
        Unlock();
    }
}
