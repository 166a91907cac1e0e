// Stand-in for UniRx's MainThreadDispatcher (internal here): a hidden, never-unloaded GameObject whose Update runs UniRx's waiting work.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// Work that waits for something (a download) checks its condition once per frame in Update and runs
    /// when the condition holds. Everything runs on the game's one thread, in the frame loop.
    /// </summary>
    internal sealed class FrameLoop : MonoBehaviour
    {
        sealed class Waiter
        {
            public Func<bool> Condition;
            public Action Then;
        }

        static readonly List<Waiter> msWaiters = new List<Waiter>();
        static FrameLoop msRunner;

        /// <summary>From the next Update on, runs then once condition is true; disposing the result cancels it.</summary>
        public static IDisposable When(Func<bool> condition, Action then)
        {
            if (msRunner == null)
            {
                GameObject host = new GameObject("UniRx.FrameLoop");
                DontDestroyOnLoad(host);
                msRunner = host.AddComponent<FrameLoop>();
            }
            Waiter waiter = new Waiter { Condition = condition, Then = then };
            msWaiters.Add(waiter);
            return System.Reactive.Disposables.Disposable.Create(() => msWaiters.Remove(waiter));
        }

        void Update()
        {
            foreach (Waiter waiter in msWaiters.ToArray())
            {
                // A waiter cancelled by an earlier one in this frame is skipped.
                if (msWaiters.Contains(waiter) && waiter.Condition())
                {
                    msWaiters.Remove(waiter);
                    waiter.Then();
                }
            }
        }
    }
}
