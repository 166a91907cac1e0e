// Stand-in for UniRx's Observable: the factories and operators src calls, handed on to System.Reactive.
using System;
using Rx = System.Reactive.Linq.Observable;

namespace UniRx
{
    public static class Observable
    {
        public static IObservable<T> Empty<T>() { return Rx.Empty<T>(); }

        public static IObservable<T> Return<T>(T value) { return Rx.Return(value); }

        public static IObservable<T> Throw<T>(Exception error) { return Rx.Throw<T>(error); }

        public static IObservable<TResult> Select<T, TResult>(this IObservable<T> source, Func<T, TResult> selector)
        {
            return Rx.Select(source, selector);
        }

        public static IObservable<TResult> SelectMany<T, TResult>(this IObservable<T> source, Func<T, IObservable<TResult>> selector)
        {
            return Rx.SelectMany(source, selector);
        }

        public static IObservable<T> Where<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.Where(source, predicate);
        }

        public static IObservable<T> Do<T>(this IObservable<T> source, Action<T> onNext)
        {
            return Rx.Do(source, onNext);
        }

        public static IObservable<T> DistinctUntilChanged<T>(this IObservable<T> source)
        {
            return Rx.DistinctUntilChanged(source);
        }

        public static IObservable<T> SkipWhile<T>(this IObservable<T> source, Func<T, bool> predicate)
        {
            return Rx.SkipWhile(source, predicate);
        }

        /// <summary>The first value, then completion; an empty source ends with an error.</summary>
        public static IObservable<T> First<T>(this IObservable<T> source) { return Rx.FirstAsync(source); }

        /// <summary>The first value, or default(T) when the source completes empty.</summary>
        public static IObservable<T> FirstOrDefault<T>(this IObservable<T> source) { return Rx.FirstOrDefaultAsync(source); }

        public static IObservable<TResult> CombineLatest<T1, T2, TResult>(this IObservable<T1> left, IObservable<T2> right,
            Func<T1, T2, TResult> selector)
        {
            return Rx.CombineLatest(left, right, selector);
        }

        public static IObservable<T> Merge<T>(this IObservable<T> first, IObservable<T> second) { return Rx.Merge(first, second); }

        /// <summary>second is subscribed once first has completed.</summary>
        public static IObservable<T> Concat<T>(this IObservable<T> first, IObservable<T> second) { return Rx.Concat(first, second); }

        /// <summary>Follows the latest inner stream and drops the earlier one.</summary>
        public static IObservable<T> Switch<T>(this IObservable<IObservable<T>> sources) { return Rx.Switch(sources); }

        /// <summary>An error ends the stream quietly, as a completion.</summary>
        public static IObservable<T> CatchIgnore<T>(this IObservable<T> source)
        {
            return Rx.Catch(source, (Exception _) => Rx.Empty<T>());
        }
    }
}
