// Stand-in for UniRx's AsyncSubject: holds back the last value until completion, then gives it to every subscriber, late ones too.
using System;

namespace UniRx
{
    public class AsyncSubject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.AsyncSubject<T> mInner = new System.Reactive.Subjects.AsyncSubject<T>();

        /// <summary>True once OnCompleted or OnError was sent.</summary>
        public bool IsCompleted { get { return mInner.IsCompleted; } }

        public void OnNext(T value) { mInner.OnNext(value); }

        public void OnError(Exception error) { mInner.OnError(error); }

        public void OnCompleted() { mInner.OnCompleted(); }

        public IDisposable Subscribe(IObserver<T> observer) { return mInner.Subscribe(observer); }

        public void Dispose() { mInner.Dispose(); }
    }
}
