// Stand-in for UniRx's ReactiveProperty: a value whose changes are a stream; each subscriber gets the current value first.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UniRx
{
    /// <summary>
    /// The value is a serialized field and the subscribers are not, as in a Unity scene: a copy made by
    /// Instantiate starts with the value and no subscribers.
    /// </summary>
    [Serializable]
    public class ReactiveProperty<T> : IObservable<T>, IDisposable
    {
        [SerializeField] T m_Value;
        [NonSerialized] System.Reactive.Subjects.Subject<T> mChanged;
        [NonSerialized] bool mDisposed;

        public ReactiveProperty() { }

        public ReactiveProperty(T initialValue) { m_Value = initialValue; }

        /// <summary>Setting a value equal to the current one (EqualityComparer&lt;T&gt;.Default) sends nothing.</summary>
        public T Value
        {
            get { return m_Value; }
            set
            {
                if (!EqualityComparer<T>.Default.Equals(m_Value, value))
                    SetValueAndForceNotify(value);
            }
        }

        public void SetValueAndForceNotify(T value)
        {
            m_Value = value;
            if (mChanged != null)
                mChanged.OnNext(value);
        }

        /// <summary>
        /// Sends the current value at once, then every change. The observer is registered before that first
        /// value, so a change made from inside its callback is not lost.
        /// </summary>
        public IDisposable Subscribe(IObserver<T> observer)
        {
            if (mDisposed)
            {
                observer.OnCompleted();
                return System.Reactive.Disposables.Disposable.Empty;
            }
            if (mChanged == null)
                mChanged = new System.Reactive.Subjects.Subject<T>();
            IDisposable subscription = mChanged.Subscribe(observer);
            try
            {
                observer.OnNext(m_Value);
            }
            catch
            {
                subscription.Dispose();
                throw;
            }
            return subscription;
        }

        /// <summary>Completes the subscribers; the value stays readable.</summary>
        public void Dispose()
        {
            if (mDisposed)
                return;
            mDisposed = true;
            if (mChanged != null)
                mChanged.OnCompleted();
        }
    }

    [Serializable]
    public class BoolReactiveProperty : ReactiveProperty<bool>
    {
        public BoolReactiveProperty(bool initialValue) : base(initialValue) { }
    }

    public static class ReactivePropertyExtensions
    {
        /// <summary>Only the changes after subscribing, without the current value.</summary>
        public static IObservable<T> SkipLatestValueOnSubscribe<T>(this ReactiveProperty<T> source)
        {
            return System.Reactive.Linq.Observable.Skip(source, 1);
        }
    }
}
