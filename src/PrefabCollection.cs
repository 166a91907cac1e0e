/*
 * Keeps a serialized, named list of prefabs as an asset and answers lookups for the component of
 * PrefabType on each prefab. UpdatePrefabs derives two caches from the entries: an array of found
 * components, used by index lookups, and a name dictionary, used by name lookups. Most readers
 * call it without forcing, so the caches are built once. Editing methods change the entries and
 * then force a rebuild, and PrefabCollectionImpl fixes the component type and adds typed wrappers.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public abstract class PrefabCollection : ScriptableObject {
    abstract public System.Type PrefabType { get; }
    abstract public string GetObjectName (Component obj);
    abstract public bool VerifyObject (Component obj);

    [System.Serializable]
    public class Entry {
        public string name;
        public GameObject prefab;
    }

    [HideInInspector, SerializeField, EasyEditor.Inspector(group = "Prefabs")]
    private Entry[] m_Prefabs;
    public Entry[] Prefabs { get { return m_Prefabs; } }

    [HideInInspector, SerializeField]
    protected int m_DefaultPrefab = 0;

    public bool VerifyObject (GameObject obj) {
        return VerifyObject (obj.GetComponent(PrefabType));
    }

    // Prefab instances
    public int NumberOfPrefabs { get { UpdatePrefabs (false); return mPrefabArray.Length; } }
    protected Dictionary<string, Component> mPrefabDict;
    protected Component[] mPrefabArray;

    public int DefaultPrefabIndex { get { return m_DefaultPrefab; } }

    public Component GetObject (GameObject obj) {
        if (obj == null) {
            return null;
        }

        var component = obj.GetComponent(PrefabType);

        if (!VerifyObject (component)) {
            return null;
        }

        return component;
    }

    /// <summary>
    /// Runs when the asset is loaded or enabled, so the caches exist before first use.
    /// </summary>
    void OnEnable () {
        // Create the array if it doesn't exist
        if (m_Prefabs == null) {
            m_Prefabs = new Entry[0];
        }

        UpdatePrefabs();
    }

    public void UpdatePrefabs (bool forceGeneration = true) {
        // The array is filtered by GetComponent alone, not VerifyObject, so its indices shift past
        // any skipped entry and need not match the indices of m_Prefabs.
        if ((mPrefabArray == null) || forceGeneration) {
            // Retrieve the prefabs from the GameObjects (Assuming they've changed)
            mPrefabArray = Prefabs
                .Where(e => e.prefab != null)
                .Select(e => e.prefab.GetComponent(PrefabType))
                .Where(c => (c != null))
                .ToArray();
        }

        // Without forcing, an existing dictionary is kept as it is; it is only built when still
        // null.
        if (mPrefabDict == null) {
            mPrefabDict = new Dictionary<string, Component>();
        } else {
            if (forceGeneration) {
                mPrefabDict.Clear();
            } else {
                // Already extant and no forced generation
                return;
            }
        }

        // Add all the prefabs to a Dictionary for quick lookup
        int count = (m_Prefabs != null) ? m_Prefabs.Length : 0;
        for (int i = 0; i < count; ++i) {
            var entry = m_Prefabs[i];
            var obj = GetObject (entry.prefab);

            if (obj == null) {
                Debug.LogError("PrefabCollection: could not load object " + entry.name);
            }
            // Entries that fail verification are still added with a null value after the error
            // log, so ContainsPrefab reports them while lookups return null; a repeated name keeps
            // the later entry.
            mPrefabDict[entry.name] = obj;
        }
    }

    // Get the prefab instance for a particular named entry
    public Component GetPrefab (string name) {
        UpdatePrefabs(forceGeneration: false);

        // The dictionary indexer throws KeyNotFoundException for an unknown name; FindObject
        // checks ContainsPrefab first.
        return mPrefabDict[name];
    }

    public bool ContainsPrefab (string name) {
        if (string.IsNullOrEmpty (name)) {
            return false;
        }

        UpdatePrefabs(forceGeneration: false);
        return mPrefabDict.ContainsKey(name);
    }

    public int FindPrefab (string name) {
        UpdatePrefabs(forceGeneration: false);

        for (int i = 0; i < mPrefabArray.Length; ++i) {
            // Compares GetObjectName of each cached component, which in PrefabCollectionImpl is
            // its GameObject name, not the entry name; the result indexes the cached array.
            if (GetObjectName (mPrefabArray[i]) == name) {
                return i;
            }
        }

        return -1;
    }
    public int FindPrefab (Component obj) {
        UpdatePrefabs (forceGeneration: false);

        for (int i = 0; i < mPrefabArray.Length; ++i) {
            if (mPrefabArray[i] == obj) {
                return i;
            }
        }

        return -1;
    }

    // Get a prefab instance for a particular index.
    public Component GetPrefab (int index) {
        UpdatePrefabs(forceGeneration: false);

        if (index >= 0 && index < mPrefabArray.Length) {
            return mPrefabArray[index];
        }

        return null;
    }

    public bool ContainsPrefab (Component obj) {
        if (obj == null) {
            return false;
        }

        var gameObject = obj.gameObject;
        // Scans the serialized entries rather than the caches, matching on the GameObject the
        // component sits on.
        int count = m_Prefabs.Length;
        for (int i = 0; i < count; ++i) {
            var entry = m_Prefabs[i];

            if (entry.prefab == gameObject) {
                return true;
            }
        }

        return false;
    }

    public bool AddPrefab (Component prefab) {
        if (prefab == null) {
            return false;
        }
        var name = GetObjectName (prefab);

        if (string.IsNullOrEmpty (name)) {
            return false;
        }

        // Verify that the name doesn't already exist; if it does, don't add it
        int count = m_Prefabs.Length;
        for (int i = 0; i < count; ++i) {
            var prefabEntry = m_Prefabs[i];
            if (prefabEntry.name == name) {
                return false;
            }
        }

        var prefabs = new List<Entry>(m_Prefabs);
        prefabs.Add(new Entry {
            name = name,
            prefab = prefab.gameObject
        });

        m_Prefabs = prefabs.ToArray();

        UpdatePrefabs();

        return true;
    }

    public void RemovePrefabAtIndex (int index) {
        var prefabs = new List<Entry>(m_Prefabs);
        // RemoveAt throws ArgumentOutOfRangeException for an invalid index.
        prefabs.RemoveAt(index);

        m_Prefabs = prefabs.ToArray();

        UpdatePrefabs();
    }

    public void SwapPrefabs (int index1, int index2) {
        // Only the serialized order changes; the cached array keeps its order until the next
        // forced UpdatePrefabs, such as the one in OnEnable.
        var entry = m_Prefabs[index1];

        m_Prefabs[index1] = m_Prefabs[index2];
        m_Prefabs[index2] = entry;
    }
}

public abstract class PrefabCollectionImpl<T>: PrefabCollection where T: Component {
    public override System.Type PrefabType {
        get { return typeof(T); }
    }

    public override bool VerifyObject (Component obj) {
        // Requires the exact type T, so a component of a subclass of T is rejected.
        return obj != null && (obj.GetType() == typeof(T));
    }

    public override string GetObjectName (Component obj) {
        return obj.gameObject.name;
    }

    public T DefaultObject {
        // Indexes the cached array with the stored default index and gives null when that index is
        // out of range.
        get { return GetObject (m_DefaultPrefab); }
    }

    public T GetObject (Component obj) {
        if (!VerifyObject (obj)) {
            return null;
        }

        return obj as T;
    }

    public T GetObject (GameObject obj) {
        var component = obj.GetComponent<T>();

        if (!VerifyObject (component)) {
            return null;
        }

        return component;
    }

    public T GetObject (int index) {
        return (T)GetPrefab(index);
    }

    public T GetObject (string name) {
        return (T)GetPrefab (name);
    }

    public T FindObject (string name) {
        if (!ContainsPrefab (name)) {
            return null;
        }

        return (T)GetPrefab (name);
    }

    public T GetObjectOrDefault (string name) {
        // Returns the named object if found, otherwise the default; an empty or null name goes
        // straight to the default.
        var defaultObj = DefaultObject;

        if (!string.IsNullOrEmpty (name)) {
            var obj = FindObject (name);

            if (obj != null) {
                return obj;
            }
        }

        return defaultObj;
    }

    public T[] GetPrefabs () {
        UpdatePrefabs (false);

        return mPrefabArray.Select(c => (T)c).ToArray();
    }
}
