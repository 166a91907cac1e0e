// Stand-in for UniRx's Subject: passes each value it is sent on to its current subscribers.
using System;

namespace UniRx
{
    public class Subject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.Subject<T> mInner = new System.Reactive.Subjects.Subject<T>();

        public void OnNext(T value) { mInner.OnNext(value); }

        public void OnError(Exception error) { mInner.OnError(error); }

        /// <summary>Later subscribers get only the completion.</summary>
        public void OnCompleted() { mInner.OnCompleted(); }

        public IDisposable Subscribe(IObserver<T> observer) { return mInner.Subscribe(observer); }

        public void Dispose() { mInner.Dispose(); }
    }
}
