/*
 * Keeps a numeric total split across buckets and exposes the sum as an observable. Each bucket has
 * an id, a timestamp in ticks and a credit count. Local changes go to the bucket named after the
 * container's device id, and a bucket with an empty id holds the start balance.
 * UpdateFromDataString merges saved buckets, keeping whichever copy has equal or newer ticks, and
 * ToDataString writes them back in the same comma-separated form. ForceReset and ApplyReset remove
 * buckets other than the empty-id start bucket: ForceReset removes them all and records their ids,
 * while ApplyReset removes only the ids it is given.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class PlayerStatistic : IPlayerDataEntry
{
    private PlayerDataContainer mContainer;
    private string mKey;
    private string mKeyName;
    private long mStartBalance;
    private Bucket mStartBucket;
    private List<Bucket> mBuckets = new List<Bucket>();
    private BehaviorSubject<long> mTotal;

    /// <summary>
    /// The key is lowercased and prefixed, so "Coins" gives keyName "coins" and key "s_coins".
    /// </summary>
    public PlayerStatistic(PlayerDataContainer container, string key, long startBalance)
    {
        mContainer = container;
        key = key.ToLower();
        mKeyName = key;
        mKey = "s_" + key;
        mStartBalance = startBalance;
        container.AddStatistic(this);
    }

    private static bool IsValidBucketId(string bucketId)
    {
        return bucketId != null && !bucketId.Contains(",");
    }

    public string key
    {
        get { return mKey; }
    }

    public string keyName
    {
        get { return mKeyName; }
    }

    public IEnumerable<Bucket> buckets
    {
        get { return mBuckets; }
    }

    private Bucket GetBucket(string bucketId)
    {
        var count = mBuckets.Count;
        for(int i = 0; i < count; ++i)
        {
            if (mBuckets[i].bucketId == bucketId)
            {
                return mBuckets[i];
            }
        }
        return null;
    }

    /// <summary>
    /// An existing bucket is returned unchanged. The ticks and credits arguments only seed a newly
    /// created bucket.
    /// </summary>
    private Bucket CreateOrGetBucket(string bucketId, long ticks, long credits)
    {
        var bucket = GetBucket(bucketId);
        if (bucket != null) return bucket;

        bucket = new Bucket(bucketId, ticks, credits);
        mBuckets.Add(bucket);
        return bucket;
    }

    /// <summary>
    /// A null id selects this device's bucket and creates it on first use. Any other id must
    /// already exist, or the method throws.
    /// </summary>
    private Bucket GetActiveBucket(string bucketId)
    {
        if (bucketId == null)
        {
            var bucket = CreateOrGetBucket(mContainer.deviceId, 0, 0);
            return bucket;
        }
        else
        {
            var bucket = GetBucket(bucketId);
            if (bucket == null)
            {
                throw new Exception("Bucket not found: " + bucketId);
            }
            return bucket;
        }
    }

    private long GetTotalBalance()
    {
        long total = 0;
        var count = mBuckets.Count;
        for(int i = 0; i < count; ++i)
        {
            var bucket = mBuckets[i];
            total += bucket.credits;
        }

        return total;
    }

    /// <summary>
    /// The first call creates the start bucket before summing, so the total includes the start
    /// balance. For example, a start balance of 100 plus a device bucket holding 25 gives 125.
    /// Later calls publish only when the sum actually changes.
    /// </summary>
    private void UpdateTotalBalance()
    {
        if (mTotal == null)
        {
            mStartBucket = CreateOrGetBucket(string.Empty, 0, mStartBalance);
        }

        var newBalance = GetTotalBalance();
        if (mTotal == null)
        {
            mTotal = new BehaviorSubject<long>(newBalance);
        }
        else if (mTotal.Value != newBalance)
        {
            mTotal.OnNext(newBalance);
        }
    }

    public BehaviorSubject<long> Total
    {
        get
        {
            if (mTotal == null) UpdateTotalBalance();
            return mTotal;
        }
    }

    public long TotalValue
    {
        get
        {
            if (mTotal == null) UpdateTotalBalance();
            return mTotal.Value;
        }
    }

    /// <summary>
    /// A zero amount is ignored. A negative amount subtracts from the chosen bucket. Each change
    /// stamps the bucket with the device manager's current ticks.
    /// </summary>
    public void AddAmount(long amount, string bucketId = null)
    {
        if (amount == 0) return;

        var bucket = GetActiveBucket(bucketId);
        bucket.credits += amount;
        bucket.ticks = mContainer.deviceManager.GetTicks();
        UpdateTotalBalance();
    }

    /// <summary>
    /// The stored copy wins when its ticks are equal to or newer than the local ones. A bucket
    /// created here starts at ticks 0, so any non-negative stored ticks fill it. For example,
    /// stored ticks of 500 against local ticks of 800 leave the local credits in place.
    /// </summary>
    private void _UpdateBucket(string bucketId, long ticks, long credits)
    {
        var bucket = CreateOrGetBucket(bucketId, 0, 0);
        if (ticks >= bucket.ticks)
        {
            bucket.ticks = ticks;
            bucket.credits = credits;
        }
    }

    /// <summary>
    /// Expects comma-separated pairs of bucket id and a base64 payload, for example
    /// "dev1,&lt;base64&gt;,,&lt;base64&gt;", where the second pair belongs to the empty-id start
    /// bucket.
    /// </summary>
    public void UpdateFromDataString(string data)
    {
        if (string.IsNullOrEmpty(data)) return;

        var splits = data.Split(',');
        var splitLen = splits.Length;
        if (splitLen == 0) return;
        // An odd count is only logged. The loop still reads every complete pair and drops the
        // trailing item, so 5 splits are read as the pairs at 0 and 2.
        if (splitLen % 2 != 0)
        {
            Debug.LogError("[PlayerBalance] bucket data corrupted");
        }
        // The start bucket exists before merging, so a saved empty-id pair with non-negative ticks
        // replaces the configured start balance.
        if (mStartBucket == null)
        {
            mStartBucket = CreateOrGetBucket(string.Empty, 0, mStartBalance);
        }

        for(int i = 0; i + 1 < splitLen; i += 2)
        {
            try
            {
                var bucketId = splits[i];
                var dataString = splits[i+1];
                var bytes = Convert.FromBase64String(dataString);
                // Payloads shorter than 16 bytes and negative credit counts are skipped. Each pair
                // has its own try block, so bad base64 loses only that pair.
                if (bytes.Length >= 16)
                {
                    var ticks = BitConverter.ToInt64(bytes, 0);
                    var credits = BitConverter.ToInt64(bytes, 8);
                    if (credits >= 0)
                    {
                        _UpdateBucket(bucketId, ticks, credits);
                    }
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        UpdateTotalBalance();
    }

    /// <summary>
    /// Returns null when there are no buckets. Buckets with zero or negative credits are left out,
    /// so the result can be an empty string.
    /// </summary>
    public string ToDataString()
    {
        if (mBuckets.Count == 0) return null;

        var splits = mBuckets
            .Where(bucket => bucket.credits > 0)
            .SelectMany(bucket => new [] {bucket.bucketId, bucket.GetDataString()})
            .ToArray();
        return string.Join(",", splits);
    }

    public string ToCloudString()
    {
        return null;
    }

    /// <summary>
    /// Walks backwards so that RemoveAt does not shift indices not yet visited. The empty-id start
    /// bucket always stays, so the total falls back to the start balance.
    /// </summary>
    public void ForceReset(HashSet<string> resetSet)
    {
        if (resetSet == null) return;
        var bucketsChanged = false;
        for(int i = mBuckets.Count - 1; i >= 0; --i)
        {
            var bucket = mBuckets[i];
            if (string.IsNullOrEmpty(bucket.bucketId)) continue;
            resetSet.Add(bucket.bucketId);
            bucketsChanged = true;
            mBuckets.RemoveAt(i);
        }
        if (!bucketsChanged) return;
        UpdateTotalBalance();
    }

    /// <summary>
    /// Removes only the buckets whose ids are in the set and records nothing. The empty-id start
    /// bucket is kept.
    /// </summary>
    public void ApplyReset(HashSet<string> resetSet)
    {
        if (resetSet == null) return;
        var bucketsChanged = false;
        for (int i = mBuckets.Count - 1; i >= 0; --i)
        {
            var bucket = mBuckets[i];
            if (string.IsNullOrEmpty(bucket.bucketId)) continue;
            if (!resetSet.Contains(bucket.bucketId)) continue;
            bucketsChanged = true;
            mBuckets.RemoveAt(i);
        }
        if (!bucketsChanged) return;
        UpdateTotalBalance();
    }

    public class Bucket
    {
        public string bucketId;
        public long ticks;
        public long credits;

        public Bucket(string bucketId, long ticks, long credits)
        {
            this.bucketId = bucketId;
            this.ticks = ticks;
            this.credits = credits;
        }

        /// <summary>
        /// Packs ticks into bytes 0–7 and credits into bytes 8–15, using BitConverter's machine
        /// byte order, and encodes the 16 bytes as base64.
        /// </summary>
        public string GetDataString()
        {
            var data = new byte[16];
            Buffer.BlockCopy(BitConverter.GetBytes(ticks), 0, data, 0, 8);
            Buffer.BlockCopy(BitConverter.GetBytes(credits), 0, data, 8, 8);
            return Convert.ToBase64String(data);
        }
    }
}
