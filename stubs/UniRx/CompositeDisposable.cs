// Stand-in for UniRx's CompositeDisposable: a group of subscriptions ended together.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> mItems = new List<IDisposable>();
        bool mDisposed;

        /// <summary>After Dispose, an added item is disposed at once.</summary>
        public void Add(IDisposable item)
        {
            if (mDisposed)
                item.Dispose();
            else
                mItems.Add(item);
        }

        /// <summary>Disposes and removes every item; the group stays usable.</summary>
        public void Clear()
        {
            IDisposable[] items = mItems.ToArray();
            mItems.Clear();
            foreach (IDisposable item in items)
                item.Dispose();
        }

        public void Dispose()
        {
            mDisposed = true;
            Clear();
        }
    }
}
