// Stand-in for LeanTween: linear tweens of values, RectTransform positions and scales, advanced every frame by a hidden runner.
using System.Collections.Generic;
using UnityEngine;

public class LeanTween
{
    static LeanTweenRunner msRunner;

    /// <summary>Tweens a float from `from` to `to` over `time` seconds; read it through setOnUpdate.</summary>
    public static LTDescr value(GameObject gameObject, float from, float to, float time)
    {
        return Add(new LTDescr(gameObject, time, t => from + (to - from) * t));
    }

    /// <summary>Moves the RectTransform's anchoredPosition3D to `to` over `time` seconds.</summary>
    public static LTDescr move(RectTransform rectTransform, Vector3 to, float time)
    {
        Vector3 from = rectTransform.anchoredPosition3D;
        var d = new LTDescr(rectTransform.gameObject, time, null);
        d.apply = t => { if (rectTransform != null) rectTransform.anchoredPosition3D = Vector3.Lerp(from, to, t); };
        return Add(d);
    }

    /// <summary>Scales the RectTransform's localScale to `to` over `time` seconds.</summary>
    public static LTDescr scale(RectTransform rectTransform, Vector3 to, float time)
    {
        Vector3 from = rectTransform.localScale;
        var d = new LTDescr(rectTransform.gameObject, time, null);
        d.apply = t => { if (rectTransform != null) rectTransform.localScale = Vector3.Lerp(from, to, t); };
        return Add(d);
    }

    /// <summary>True while a tween on the object is running.</summary>
    public static bool isTweening(GameObject gameObject)
    {
        if (msRunner == null) return false;
        foreach (LTDescr d in msRunner.tweens)
            if (d.gameObject == gameObject && !d.done) return true;
        return false;
    }

    static LTDescr Add(LTDescr d)
    {
        if (msRunner == null)
        {
            var go = new GameObject("~LeanTween");
            Object.DontDestroyOnLoad(go);
            msRunner = go.AddComponent<LeanTweenRunner>();
        }
        msRunner.tweens.Add(d);
        return d;
    }
}

/// <summary>The hidden component that advances every running tween once per frame.</summary>
internal sealed class LeanTweenRunner : MonoBehaviour
{
    internal readonly List<LTDescr> tweens = new List<LTDescr>();
    float mLastUnscaledTime;

    void Awake() { mLastUnscaledTime = Time.unscaledTime; }

    void Update()
    {
        float unscaledDelta = Time.unscaledTime - mLastUnscaledTime;
        mLastUnscaledTime = Time.unscaledTime;

        // Tweens added by callbacks run from the next frame.
        foreach (LTDescr d in tweens.ToArray())
            d.Advance(d.ignoreTimeScale ? unscaledDelta : Time.deltaTime);
        tweens.RemoveAll(d => d.done);
    }
}
