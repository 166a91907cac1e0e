// Stand-in for UniRx's ObservableWWW: a download as a stream that ends in the frame loop.
using System;
using UnityEngine;

namespace UniRx
{
    public static class ObservableWWW
    {
        /// <summary>
        /// Each subscription starts its own WWW. The first Update after it is done sends it and completes, or
        /// sends an error when the WWW has one. Disposing before that drops the result.
        /// </summary>
        public static IObservable<WWW> GetWWW(string url)
        {
            return System.Reactive.Linq.Observable.Create<WWW>(observer =>
            {
                WWW www = new WWW(url);
                return FrameLoop.When(() => www.isDone, () =>
                {
                    if (!string.IsNullOrEmpty(www.error))
                    {
                        observer.OnError(new Exception(www.error + " (" + url + ")"));
                        return;
                    }
                    observer.OnNext(www);
                    observer.OnCompleted();
                });
            });
        }
    }
}
