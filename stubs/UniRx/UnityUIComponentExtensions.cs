// Stand-in for UniRx's UnityUIComponentExtensions: shows each value of a stream in a UI Text.
using System;
using UnityEngine.UI;

namespace UniRx
{
    public static class UnityUIComponentExtensions
    {
        public static IDisposable SubscribeToText<T>(this IObservable<T> source, Text text)
        {
            return System.ObservableExtensions.Subscribe(source, (T x) => text.text = x.ToString());
        }
    }
}
