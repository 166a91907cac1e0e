// Stand-in for UniRx's CompositeDisposable: a group of subscriptions ended together.
using System;
using System.Collections.Generic;

namespace UniRx
{
    public class CompositeDisposable : IDisposable
    {
        readonly List<IDisposable> mItems = new List<IDisposable>();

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
            Clear();
        }
    }
}
