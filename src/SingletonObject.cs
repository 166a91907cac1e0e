/*
 * Keeps one instance of T per run: the first Awake claims the slot, survives scene loads and calls
 * OnAwake, while later instances log an error and destroy themselves. Instance and Create build a
 * new GameObject holding T when the slot is empty.
 */
using UnityEngine;

public class SingletonObject<T> : MonoBehaviour
where T : MonoBehaviour {
    static T msInstance;

    private void Awake () {
        if (msInstance == null) {
            msInstance = this as T;
            DontDestroyOnLoad (gameObject);
            OnAwake();
        } else {
            Debug.LogError (typeof(T).Name + " instance already exists. Destroying second instance.");
            Destroy (gameObject);
        }
    }

    static T CreateInstance () {
        GameObject gObj = new GameObject (typeof(T).Name);
        DontDestroyOnLoad (gObj);
        return gObj.AddComponent<T>();
    }

    public static T Create () {
        // ReferenceEquals bypasses Unity's null override, so a destroyed instance still fills the
        // slot here.
        if (ReferenceEquals (msInstance, null)) {
            msInstance = CreateInstance ();
        }
        return msInstance;
    }

    public static T Instance {
        get {
            if (ReferenceEquals (msInstance, null)) {
                msInstance = CreateInstance();
            }
            return msInstance;
        }
    }

    protected virtual void OnAwake() {
    }
}
