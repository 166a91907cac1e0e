// Stand-in for LeanTween's LTDescr: one running tween, with its update and completion callbacks.
using System;
using UnityEngine;

public class LTDescr
{
    internal readonly GameObject gameObject;
    internal readonly float duration;
    internal Action<float> apply;          // applies the tween at linear progress 0..1
    internal readonly Func<float, float> valueAt;
    internal bool ignoreTimeScale;
    internal bool done;
    float mPassed;
    Action<float> mOnUpdate;
    Action<object> mOnComplete;

    internal LTDescr(GameObject gameObject, float duration, Func<float, float> valueAt)
    {
        this.gameObject = gameObject;
        this.duration = duration;
        this.valueAt = valueAt;
    }

    /// <summary>Called every frame with the tweened value (for LeanTween.value) or the progress 0..1.</summary>
    public LTDescr setOnUpdate(Action<float> onUpdate) { mOnUpdate = onUpdate; return this; }

    /// <summary>Called once when the tween reaches its end; the argument is null.</summary>
    public LTDescr setOnComplete(Action<object> onComplete) { mOnComplete = onComplete; return this; }

    /// <summary>Runs on real (unscaled) time, so it moves while Time.timeScale is 0.</summary>
    public LTDescr setIgnoreTimeScale(bool ignore) { ignoreTimeScale = ignore; return this; }

    internal void Advance(float delta)
    {
        if (done) return;
        // A tween whose object is destroyed just stops.
        if (gameObject == null) { done = true; return; }
        mPassed += delta;
        float t = duration <= 0f ? 1f : Mathf.Clamp01(mPassed / duration);
        if (apply != null) apply(t);
        if (mOnUpdate != null) mOnUpdate(valueAt != null ? valueAt(t) : t);
        if (t >= 1f)
        {
            done = true;
            if (mOnComplete != null) mOnComplete(null);
        }
    }
}
