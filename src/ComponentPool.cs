/*
 * Fixed-size pool: the constructor makes count inactive copies under a parent, and
 * ActivateComponent moves one to the active list. DoUpdate calls each active item's DoUpdate and
 * returns the item to the inactive list when that call reports false.
 */
using System.Collections.Generic;
using UnityEngine;

public interface IPoolable
{
    bool DoUpdate();
}

public class ComponentPool<T> where T : Component, IPoolable
{
    public ComponentPool(T prefab, Transform parentTransform, int count)
    {
        mInstances = new T[count];

        mActive = new List<T>(count);
        mInactive = new List<T>(count);

        for (int i = 0; i < count; ++i)
        {
            T instance = Object.Instantiate<T>(prefab);

            instance.transform.parent = parentTransform;
            instance.gameObject.SetActive(false);

            mInstances[i] = instance;
            mInactive.Add(instance);
        }
    }

    public T[] Instances { get { return mInstances; } }
    public List<T> Active { get { return mActive; } }
    public List<T> Inactive { get { return mInactive; } }

    /// <summary>
    /// Takes from the end so the removal is cheap, and returns null when every instance is in use.
    /// It leaves the GameObject's active state to the caller.
    /// </summary>
    public T ActivateComponent()
    {
        T component = default(T);
        if (mInactive.Count > 0)
        {
            component = mInactive[mInactive.Count - 1];
            mInactive.RemoveAt(mInactive.Count - 1);
            mActive.Add(component);

        }
        return component;
    }

    public void DoUpdate()
    {
        // Iterates backward so RemoveAt does not shift entries that have not been visited yet.
        for (int i = mActive.Count - 1; i >= 0; --i)
        {
            T c = mActive[i];
            if (!c.DoUpdate())
            {
                mInactive.Add(mActive[i]);
                mActive.RemoveAt(i);
            }
        }
    }

    private T[] mInstances;

    private List<T> mActive;
    private List<T> mInactive;
}
