// Stand-in for UniRx's ObservableExtensions: Subscribe with plain callbacks, through System.Reactive.
using System;

namespace UniRx
{
    public static class ObservableExtensions
    {
        /// <summary>An error with no onError callback is thrown at the sender.</summary>
        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext)
        {
            return System.ObservableExtensions.Subscribe(source, onNext);
        }

        public static IDisposable Subscribe<T>(this IObservable<T> source, Action<T> onNext, Action<Exception> onError,
            Action onCompleted)
        {
            return System.ObservableExtensions.Subscribe(source, onNext, onError, onCompleted);
        }
    }
}
