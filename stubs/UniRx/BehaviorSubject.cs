// Stand-in for UniRx's BehaviorSubject: keeps the latest value and gives it to each new subscriber first.
using System;

namespace UniRx
{
    public class BehaviorSubject<T> : IObserver<T>, IObservable<T>, IDisposable
    {
        readonly System.Reactive.Subjects.BehaviorSubject<T> mInner;

        public BehaviorSubject(T defaultValue)
        {
            mInner = new System.Reactive.Subjects.BehaviorSubject<T>(defaultValue);
        }

        public T Value { get { return mInner.Value; } }

        public void OnNext(T value) { mInner.OnNext(value); }

        public void OnError(Exception error) { mInner.OnError(error); }

        public void OnCompleted() { mInner.OnCompleted(); }

        public IDisposable Subscribe(IObserver<T> observer) { return mInner.Subscribe(observer); }

        public void Dispose() { mInner.Dispose(); }
    }
}
