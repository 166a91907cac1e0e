// Stand-in for UniRx's DisposableExtensions: AddTo ties a subscription to a GameObject's life.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    public static class DisposableExtensions
    {
        /// <summary>
        /// Disposes the subscription when the component's GameObject is destroyed, or at once when the
        /// component is already gone (null or destroyed).
        /// </summary>
        public static T AddTo<T>(this T disposable, Component gameObjectComponent) where T : IDisposable
        {
            if (gameObjectComponent == null)
            {
                disposable.Dispose();
                return disposable;
            }
            GameObject owner = gameObjectComponent.gameObject;
            DisposeOnDestroy keeper = owner.GetComponent<DisposeOnDestroy>();
            if (keeper == null)
                keeper = owner.AddComponent<DisposeOnDestroy>();
            keeper.Add(disposable);
            return disposable;
        }
    }

    /// <summary>
    /// Hidden helper component: ends what AddTo gave it when its GameObject is destroyed. A copy made by
    /// Instantiate starts empty.
    /// </summary>
    internal sealed class DisposeOnDestroy : MonoBehaviour
    {
        [NonSerialized] readonly List<IDisposable> mDisposables = new List<IDisposable>();
        [NonSerialized] bool mDestroyed;

        public void Add(IDisposable disposable)
        {
            if (mDestroyed)
                disposable.Dispose();
            else
                mDisposables.Add(disposable);
        }

        void OnDestroy()
        {
            mDestroyed = true;
            IDisposable[] items = mDisposables.ToArray();
            mDisposables.Clear();
            foreach (IDisposable item in items)
                item.Dispose();
        }
    }
}
