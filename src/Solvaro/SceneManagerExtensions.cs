/*
 * Flattens each emitted SceneManager's AfterFirstFrame stream and completes after passing on the
 * first value from any of them.
 */
using Solvaro.Connection;
using System;
using UniRx;

namespace Solvaro
{
    public static class SceneManagerExtensions
    {
        public static IObservable<SceneManager> AfterFirstFrame(this IObservable<SceneManager> sceneManager)
        {
            return sceneManager.SelectMany(s => s.AfterFirstFrame).First();
        }
    }
}
