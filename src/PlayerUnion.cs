/*
 * Keeps a set of distinct strings split across buckets and exposes their union as an observable
 * array. Each bucket holds an id, ticks and its own entry set. New entries go to this device's
 * bucket unless a bucket id is given, and they are rejected if any bucket already holds them.
 * UpdateFromDataString merges saved buckets written by ToDataString, where buckets are
 * comma-separated and the fields inside a bucket are semicolon-separated. The reset methods remove
 * buckets the same way the statistic's reset methods do, always keeping the empty-id bucket.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UniRx;

public class PlayerUnion : IPlayerDataEntry
{
    private PlayerDataContainer mContainer;
    private string mKey;
    private string mKeyName;
    private Bucket mStartBucket;
    private List<Bucket> mBuckets = new List<Bucket>();
    private BehaviorSubject<string[]> mEntries;

    /// <summary>
    /// The key is lowercased and prefixed with "u_", so "Badges" gives key "u_badges".
    /// </summary>
    public PlayerUnion(PlayerDataContainer container, string key)
    {
        mContainer = container;
        key = key.ToLower();
        mKeyName = key;
        mKey = "u_" + key;
        container.AddUnion(this);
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
        for (int i = 0; i < count; ++i)
        {
            if (mBuckets[i].bucketId == bucketId)
            {
                return mBuckets[i];
            }
        }
        return null;
    }

    private Bucket CreateOrGetBucket(string bucketId, long ticks)
    {
        var bucket = GetBucket(bucketId);
        if (bucket != null) return bucket;

        bucket = new Bucket(bucketId, ticks);
        mBuckets.Add(bucket);
        return bucket;
    }

    /// <summary>
    /// A null id selects this device's bucket and creates it on demand. Any other unknown id
    /// throws.
    /// </summary>
    private Bucket GetActiveBucket(string bucketId)
    {
        if (bucketId == null)
        {
            var bucket = CreateOrGetBucket(mContainer.deviceId, 0);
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

    /// <summary>
    /// Flattens every bucket's entries in bucket order and keeps the first occurrence of each.
    /// </summary>
    private string[] GetAllEntries()
    {
        return mBuckets
            .SelectMany(b => b.entries)
            .Distinct()
            .ToArray();
    }

    /// <summary>
    /// GetAllEntries builds a new array on every call, so this reference comparison is true
    /// whenever the subject exists, and each update publishes. The first call creates the empty-id
    /// bucket before collecting entries.
    /// </summary>
    private void UpdateAllEntries()
    {
        if (mEntries == null)
        {
            mStartBucket = CreateOrGetBucket(string.Empty, 0);
        }

        var newEntries = GetAllEntries();
        if (mEntries == null)
        {
            mEntries = new BehaviorSubject<string[]>(newEntries);
        }
        else if (mEntries.Value != newEntries)
        {
            mEntries.OnNext(newEntries);
        }
    }

    public BehaviorSubject<string[]> EntriesAsObservable
    {
        get
        {
            if (mEntries == null) UpdateAllEntries();
            return mEntries;
        }
    }

    public string[] Entries
    {
        get
        {
            if (mEntries == null) UpdateAllEntries();
            return mEntries.Value;
        }
    }

    public bool ContainsEntry(string entry)
    {
        if (string.IsNullOrEmpty(entry)) return false;
        return Entries.Contains(entry);
    }

    /// <summary>
    /// Null or empty input yields a single false value. Otherwise DistinctUntilChanged emits only
    /// when membership flips.
    /// </summary>
    public IObservable<bool> ContainsEntryAsObservable(string entry)
    {
        if (string.IsNullOrEmpty(entry)) return Observable.Return(false);
        return EntriesAsObservable
            .Select(e => e.Contains(entry))
            .DistinctUntilChanged();
    }

    /// <summary>
    /// Commas and semicolons are rejected because they separate buckets and fields in the data
    /// string. The duplicate check covers all buckets, not only the target bucket. Returns true
    /// only when the entry is actually added.
    /// </summary>
    public bool AddEntry(string entry, string bucketId = null)
    {
        if (string.IsNullOrEmpty(entry) || entry.Contains(",") || entry.Contains(";")) return false;

        var currentEntries = Entries;
        if (currentEntries.Contains(entry)) return false;

        var bucket = GetActiveBucket(bucketId);
        bucket.entries.Add(entry);
        bucket.ticks = mContainer.deviceManager.GetTicks();
        UpdateAllEntries();
        return true;
    }

    /// <summary>
    /// Invalid strings and repeats are dropped first, and then entries already present are skipped.
    /// For example, ["a","a","b,c","b"] with "b" already stored adds only "a" and returns 1. Ticks
    /// are stamped only when something is added.
    /// </summary>
    public int AddEntries(string[] entries, string bucketId = null)
    {
        if (entries == null) return 0;
        entries = entries
            .Where(e => !string.IsNullOrEmpty(e) && !e.Contains(",") && !e.Contains(";"))
            .Distinct()
            .ToArray();
        if (entries.Length == 0) return 0;

        var currentEntries = Entries;
        var newEntryCount = 0;
        var bucket = GetActiveBucket(bucketId);
        for (int i = 0; i < entries.Length; ++i)
        {
            var e = entries[i];
            if (!currentEntries.Contains(e))
            {
                bucket.entries.Add(e);
                ++newEntryCount;
            }
        }

        if (newEntryCount > 0)
        {
            bucket.ticks = mContainer.deviceManager.GetTicks();
            UpdateAllEntries();
        }
        
        return newEntryCount;
    }

    /// <summary>
    /// The bucket id is at index 0, the base64 ticks at index 1, and the entries follow. When the
    /// stored ticks are equal or newer, entries are added to the existing set and none are removed.
    /// Bad base64, or fewer than 8 decoded bytes, throws to the caller's try block.
    /// </summary>
    private void _UpdateBucket(string[] data)
    {
        var bucketId = data[0];
        var ticks = BitConverter.ToInt64(Convert.FromBase64String(data[1]), 0);
        var bucket = CreateOrGetBucket(bucketId, 0);
        if (ticks >= bucket.ticks)
        {
            bucket.ticks = ticks;
            for(int i = 2; i < data.Length; ++i)
            {
                bucket.entries.Add(data[i]);
            }
        }
    }

    public void UpdateFromDataString(string data)
    {
        if (string.IsNullOrEmpty(data)) return;

        var splits = data.Split(',');
        var splitLen = splits.Length;
        if (splitLen == 0) return;
        if (mStartBucket == null)
        {
            mStartBucket = CreateOrGetBucket(string.Empty, 0);
        }
        for(int i = 0; i < splitLen; ++i)
        {
            try
            {
                var bucketData = splits[i].Split(';');
                // Parts with fewer than two fields lack either the id or the ticks and are
                // skipped. A failure inside one part is logged without stopping the other parts.
                if (bucketData.Length >= 2)
                {
                    _UpdateBucket(bucketData);
                }
            }
            catch (Exception ex)
            {
                Debug.LogException(ex);
            }
        }
        UpdateAllEntries();
    }

    /// <summary>
    /// Returns null when there are no buckets. Buckets with no entries are omitted.
    /// </summary>
    public string ToDataString()
    {
        if (mBuckets.Count == 0) return null;

        var splits = mBuckets
            .Where(bucket => bucket.entries.Count > 0)
            .Select(bucket => bucket.GetDataString())
            .ToArray();
        return string.Join(",", splits);
    }

    public string ToCloudString()
    {
        return null;
    }

    /// <summary>
    /// Walks backwards so removals do not shift unvisited indices. Every non-empty id is recorded
    /// in resetSet before the bucket is removed.
    /// </summary>
    public void ForceReset(HashSet<string> resetSet)
    {
        if (resetSet == null) return;
        var bucketsChanged = false;
        for (int i = mBuckets.Count - 1; i >= 0; --i)
        {
            var bucket = mBuckets[i];
            if (string.IsNullOrEmpty(bucket.bucketId)) continue;
            resetSet.Add(bucket.bucketId);
            bucketsChanged = true;
            mBuckets.RemoveAt(i);
        }
        if (!bucketsChanged) return;

        UpdateAllEntries();
    }

    /// <summary>
    /// Removes only the buckets whose ids are in the set, leaving the empty-id bucket and any
    /// unlisted bucket.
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

        UpdateAllEntries();
    }

    public class Bucket
    {
        public string bucketId;
        public long ticks;
        public HashSet<string> entries = new HashSet<string>();

        public Bucket(string bucketId, long ticks)
        {
            this.bucketId = bucketId;
            this.ticks = ticks;
        }

        /// <summary>
        /// Produces "id;ticks;entry;entry". For example, "dev1;&lt;base64 of 8 tick bytes&gt;;a;b".
        /// </summary>
        public string GetDataString()
        {
            var data = new byte[8];
            Buffer.BlockCopy(BitConverter.GetBytes(ticks), 0, data, 0, 8);
            return string.Join(";",
                new[] { bucketId, Convert.ToBase64String(data) }.Concat(entries).ToArray());
        }
    }
}
