/*
 * Holds one double together with the ticks of its last change and exposes it as an observable. The
 * subject is created only when the value is first set, synced or observed. The sync strategy is
 * fixed at construction and encoded in the key prefix. It decides how SyncValue merges an incoming
 * value: Latest compares ticks, while Minimum and Maximum compare only the value.
 * UpdateFromDataString and ToDataString carry the value and its ticks as 16 base64-encoded bytes,
 * and ToCloudString gives the plain number.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class PlayerValue : IPlayerDataEntry
{
    public enum SyncStrategy
    {
        Latest = 0,
        Minimum = 1,
        Maximum = 2
    }

    private PlayerDataContainer mContainer;
    private string mKey;
    private string mKeyName;
    private long mTicks;
    private BehaviorSubject<double> mValue;
    private double mDefaultValue;
    private SyncStrategy mSyncStrategy;

    /// <summary>
    /// For example, key "Score" with Maximum gives keyName "score" and key "v_max_score".
    /// </summary>
    public PlayerValue(
        PlayerDataContainer container,
        string key,
        double defaultValue = 0,
        SyncStrategy syncStrategy = SyncStrategy.Latest
    )
    {
        mContainer = container;
        key = key.ToLower();
        mKeyName = key;
        mDefaultValue = defaultValue;
        mSyncStrategy = syncStrategy;
        if (mSyncStrategy == SyncStrategy.Minimum)
        {
            key = "v_min_" + key;
        }
        else
        if (mSyncStrategy == SyncStrategy.Maximum)
        {
            key = "v_max_" + key;
        }
        else
        {
            key = "v_" + key;
        }
        mKey = key;
        container.AddValue(this);
    }

    public string key
    {
        get { return mKey; }
    }

    public long ticks
    {
        get { return mTicks; }
    }

    public string keyName
    {
        get { return mKeyName; }
    }

    public double defaultValue
    {
        get { return mDefaultValue; }
    }

    public SyncStrategy syncStrategy
    {
        get { return mSyncStrategy; }
    }

    /// <summary>
    /// Creating the subject gives the default no ticks, so any stored value replaces it.
    /// </summary>
    private void _EnsureDefaultValue()
    {
        if (mValue == null)
        {
            mValue = new BehaviorSubject<double>(mDefaultValue);
            mTicks = 0;
        }
    }

    /// <summary>
    /// Subscribers are notified only when the value differs, but the ticks are always replaced.
    /// </summary>
    private void SetValue(double value, long ticks)
    {
        if (mValue == null)
        {
            mValue = new BehaviorSubject<double>(value);
        }
        else if (mValue.Value != value)
        {
            mValue.OnNext(value);
        }
        mTicks = ticks;
    }

    /// <summary>
    /// The first sync is accepted unconditionally. Under Minimum, a current value of 5 takes an
    /// incoming 3 and ignores an incoming 7, whatever their ticks. Under Latest, the incoming value
    /// is taken when its ticks are equal or newer.
    /// </summary>
    public void SyncValue(double value, long ticks)
    {
        if (mValue == null)
        {
            SetValue(value, ticks);
        }
        else if (mSyncStrategy == SyncStrategy.Minimum)
        {
            if (value < mValue.Value)
            {
                SetValue(value, ticks);
            }
        }
        else
        if (mSyncStrategy == SyncStrategy.Maximum)
        {
            if (value > mValue.Value)
            {
                SetValue(value, ticks);
            }
        }
        else if (ticks >= mTicks)
        {
            SetValue(value, ticks);
        }
    }

    /// <summary>
    /// The getter returns the default without creating the subject. The setter stamps the current
    /// device ticks and bypasses the sync strategy.
    /// </summary>
    public double Value
    {
        get { return mValue == null ? mDefaultValue : mValue.Value; }
        set {
            var ticks = mContainer.deviceManager.GetTicks();
            SetValue(value, ticks);
        }
    }

    /// <summary>
    /// System.Math.Round uses banker's rounding, so 2.5 gives 2 and 3.5 gives 4.
    /// </summary>
    public int ValueInt
    {
        get { return (int)System.Math.Round(Value); }
    }

    public long ValueLong
    {
        get { return (long)System.Math.Round(Value); }
    }

    public IObservable<double> AsObservable
    {
        get
        {
            _EnsureDefaultValue();
            return mValue;
        }
    }

    /// <summary>
    /// Because of DistinctUntilChanged, 1.2 followed by 1.4 both round to 1, and only the first is
    /// emitted.
    /// </summary>
    public IObservable<int> IntAsObservable
    {
        get { return AsObservable.Select(v => (int)System.Math.Round(v)).DistinctUntilChanged(); }
    }

    public IObservable<long> LongAsObservable
    {
        get { return AsObservable.Select(v => (long)System.Math.Round(v)).DistinctUntilChanged(); }
    }

    /// <summary>
    /// Skips payloads shorter than 16 bytes, negative ticks, NaN and infinities. Stored ticks are
    /// clamped to the device's current ticks, so a future timestamp cannot outrank later local
    /// edits. Decode errors are logged.
    /// </summary>
    public void UpdateFromDataString(string data)
    {
        if (string.IsNullOrEmpty(data)) return;

        try
        {
            var bytes = Convert.FromBase64String(data);
            if (bytes.Length >= 16)
            {
                var ticks = BitConverter.ToInt64(bytes, 0);
                var value = BitConverter.ToDouble(bytes, 8);
                if (ticks >= 0 && !double.IsNaN(value) && !double.IsInfinity(value))
                {
                    SyncValue(value, System.Math.Min(ticks, mContainer.deviceManager.GetTicks()));
                }
            }
        }
        catch (Exception ex)
        {
            Debug.LogException(ex);
        }
    }

    /// <summary>
    /// Returns null until the subject exists. Merely observing through AsObservable creates it,
    /// after which the default is written with ticks 0.
    /// </summary>
    public string ToDataString()
    {
        if (mValue == null) return null;

        var data = new byte[16];
        Buffer.BlockCopy(BitConverter.GetBytes(mTicks), 0, data, 0, 8);
        Buffer.BlockCopy(BitConverter.GetBytes(Value), 0, data, 8, 8);
        return Convert.ToBase64String(data);
    }

    /// <summary>
    /// Uses invariant formatting, so the decimal separator is "." on any locale.
    /// </summary>
    public string ToCloudString()
    {
        if (mValue != null)
        {
            return mValue.Value.ToString(System.Globalization.NumberFormatInfo.InvariantInfo);
        }
        return null;
    }

    /// <summary>
    /// Goes through the Value setter, so the default is stamped with current ticks and outranks
    /// older synced values under Latest.
    /// </summary>
    public void ForceReset(HashSet<string> resetSet)
    {
        if (mValue == null) return;
        Value = mDefaultValue;
    }

    public void ApplyReset(HashSet<string> resetSet)
    {
    }
}
