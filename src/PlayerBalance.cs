/*
 * Tracks one currency balance as a list of buckets, each holding credits, debits and the tick of
 * its last change, and the total is the sum of credits minus debits. Local changes go to the
 * device's own bucket. Saved or synced data arrives as comma-separated id and Base64 pairs and is
 * merged bucket by bucket, with the newer tick winning. The bucket with an empty id carries the
 * start balance. The total is published through a BehaviorSubject that is created on first read or
 * update and pushed only when the value changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using UnityEngine;

public class PlayerBalance : IPlayerDataEntry {

	public class Bucket {
		public string bucketId;
		public long ticks;
		public long credits;
		public long debits;

		/// <summary>
		/// Moves a negative side onto the other so both stay non-negative with the same net:
		/// credits -5 and debits 2 become credits 0 and debits 7, still -7.
		/// </summary>
		public Bucket(string bucketId, long ticks, long credits, long debits) {
			if(credits < 0) {
				debits -= credits;
				credits = 0;
			}
			if(debits < 0) {
				credits -= debits;
				debits = 0;
			}
			this.bucketId = bucketId;
			this.ticks = ticks;
			this.credits = credits;
			this.debits = debits;
		}

		public string GetDataString() {
			// Packs ticks, credits and debits as three 8-byte values in BitConverter byte order at
			// offsets 0, 8 and 16, the layout UpdateFromDataString reads back.
			byte[] bytes = new byte[24];
			Buffer.BlockCopy(BitConverter.GetBytes(ticks), 0, bytes, 0, 8);
			Buffer.BlockCopy(BitConverter.GetBytes(credits), 0, bytes, 8, 8);
			Buffer.BlockCopy(BitConverter.GetBytes(debits), 0, bytes, 16, 8);
			return Convert.ToBase64String(bytes);
		}
	}

	private PlayerDataContainer mContainer;

	private List<Bucket> mBuckets = new List<Bucket>();

	private string mKey;
	private string mKeyName;

	private long mStartBalance;
	private Bucket mStartBucket;

	private BehaviorSubject<long> mTotal;

	public PlayerBalance(PlayerDataContainer container, string key, long startBalance) {
		this.mContainer = container;

		// Lower-casing makes "Gold" and "gold" the same balance. The stored key gets a "b_"
		// prefix, while keyName keeps the bare name.
		key = key.ToLower();
		this.mKeyName = key;
		this.mKey = "b_" + key;

		this.mStartBalance = startBalance;

		container.AddBalance(this);
	}

	private static bool IsValidBucketId(string bucketId) {
		// Commas separate ids from payloads in the data string, so an id containing one could not
		// be read back.
		return bucketId != null && !bucketId.Contains(",");
	}

	/* IPlayerDataEntry members */

	public PlayerDataContainer container {
		get {
			return mContainer;
		}
	}
		
	public string key {
		get {
			return mKey;
		}
	}

	public string keyName {
		get {
			return mKeyName;
		}
	}

	public long startBalance {
		get {
			return mStartBalance;
		}
	}
		
	public IEnumerable<Bucket> buckets {
		get {
			return mBuckets;
		}
	}

	/* methods */

	private Bucket GetBucket(string bucketId) {
		int n = mBuckets.Count;
		for(int i = 0; i < n; ++i) {
			if(mBuckets[i].bucketId == bucketId) {
				return mBuckets[i];
			}
		}
		return null;
	}

	private Bucket CreateOrGetBucket(string bucketId, long ticks, long credits, long debits) {
		var bucket = GetBucket(bucketId);
		if(bucket != null) {
			return bucket;
		}
		bucket = new Bucket(bucketId, ticks, credits, debits);
		mBuckets.Add(bucket);
		return bucket;
	}

	/// <summary>
	/// A null id means the device's own bucket, created empty on first use. Any other id must
	/// already exist, or an exception is thrown.
	/// </summary>
	private Bucket GetActiveBucket(string bucketId) {
		if(bucketId == null) {
			return CreateOrGetBucket(mContainer.deviceId, 0L, 0L, 0L);
		}
		var bucket = GetBucket(bucketId);
		if(bucket == null) {
			throw new Exception("Bucket not found: " + bucketId);
		}
		return bucket;
	}

	private long GetTotalBalance() {
		long total = 0L;
		int n = mBuckets.Count;
		for(int i = 0; i < n; ++i) {
			var bucket = mBuckets[i];
			total += bucket.credits - bucket.debits;
		}
		return total;
	}

	private void UpdateTotalBalance() {
		if(mTotal == null) {
			// Runs only before the subject exists. A "" bucket that was already loaded is kept;
			// otherwise one is added with the start balance as credits.
			mStartBucket = CreateOrGetBucket("", 0L, mStartBalance, 0L);
		}
		long newBalance = GetTotalBalance();
		if(mTotal == null) {
			mTotal = new BehaviorSubject<long>(newBalance);
		} else {
			if(mTotal.Value != newBalance) {
				mTotal.OnNext(newBalance);
			}
		}
	}

	public BehaviorSubject<long> Total {
		get {
			if(mTotal == null) {
				UpdateTotalBalance();
			}
			return mTotal;
		}
	}

	public long TotalValue {
		get {
			if(mTotal == null) {
				UpdateTotalBalance();
			}
			return mTotal.Value;
		}
	}

	/// <summary>
	/// A negative amount becomes a debit of its absolute value and zero does nothing, so this path
	/// only adds to credits or debits.
	/// </summary>
	public void CreditAmount(long amount, string bucketId = null) {
		if(amount <= 0) {
			if(amount < 0) {
				DebitAmount(-amount, bucketId);
			}
			return;
		}

		var bucket = GetActiveBucket(bucketId);
		bucket.credits += amount;
		// Stamping the current device tick makes a later merge of older data for this bucket be
		// ignored by _UpdateBucket.
		bucket.ticks = mContainer.deviceManager.GetTicks();

		UpdateTotalBalance();
	}

	public void DebitAmount(long amount, string bucketId = null) {
		if(amount <= 0) {
			if(amount < 0) {
				CreditAmount(-amount, bucketId);
			}
			return;
		}

		var bucket = GetActiveBucket(bucketId);
		bucket.debits += amount;
		bucket.ticks = mContainer.deviceManager.GetTicks();

		UpdateTotalBalance();
	}

	private void _UpdateBucket(string bucketId, long ticks, long credits, long debits) {
		// A missing bucket is created with ticks 0, so any incoming entry with ticks >= 0 fills
		// it. On equal ticks, the incoming values overwrite.
		var bucket = CreateOrGetBucket(bucketId, 0L, 0L, 0L);
		if(ticks >= bucket.ticks) {//Changed so that newer bucket wins instead of larger. This allows for spending.
			bucket.ticks = ticks;
			bucket.credits = credits;
			bucket.debits = debits;
		} //ignore smaller syncs, was syncing with old data.
	}

	public void UpdateFromDataString(string data) {
		if(string.IsNullOrEmpty(data)) {
			return;
		}
		string[] dataSplit = data.Split(',');
		if(dataSplit.Length == 0) {
			return;
		}
		// An odd count is logged but parsing continues, and the loop stops before the unpaired
		// last item.
		if(dataSplit.Length % 2 != 0) {
			Debug.LogError("[PlayerBalance] bucket data corrupted");
		}
		// Ensures the start bucket holds the start balance before merging, so a saved "" entry
		// with ticks >= 0 then replaces it.
		if(mStartBucket == null) {
			mStartBucket = CreateOrGetBucket("", 0L, mStartBalance, 0L);
		}
		for(int i = 0; i + 1 < dataSplit.Length; i += 2) {
			try {
				string bucketId = dataSplit[i];
				string bucketData = dataSplit[i + 1];
				byte[] bucketBytes = Convert.FromBase64String(bucketData);
				// Entries shorter than 24 bytes, or with negative credits or debits, are skipped.
				// A bad Base64 pair is logged and the remaining pairs still load.
				if(bucketBytes.Length >= 24) {
					long ticks = BitConverter.ToInt64(bucketBytes, 0);
					long credits = BitConverter.ToInt64(bucketBytes, 8);
					long debits = BitConverter.ToInt64(bucketBytes, 16);
					if(credits >= 0 && debits >= 0) {
						_UpdateBucket(bucketId, ticks, credits, debits);
					}
				}
			} catch(Exception e) {
				Debug.LogException(e);
			}
		}
		UpdateTotalBalance();
	}

	public string ToDataString() {
		if(mBuckets.Count == 0) {
			return null;
		}
		// Buckets with zero credits and zero debits are left out, and the rest flatten into
		// id,payload,id,payload.
		var outputItems = from bucket in mBuckets where bucket.credits > 0 || bucket.debits > 0 select new string[]{ bucket.bucketId, bucket.GetDataString() };
		return string.Join(",", outputItems.SelectMany(i => i).ToArray());
	}

	public string ToCloudString() {
		return null;
	}

	public void ForceReset(HashSet<string> resetSet) {
		if(resetSet == null) {
			return;
		}
		bool anyReset = false;
		// Walks backwards so RemoveAt never shifts an index not yet visited. The empty-id start
		// bucket is always kept.
		for(int i = mBuckets.Count - 1; i >= 0; --i) {
			var bucket = mBuckets[i];
			if(string.IsNullOrEmpty(bucket.bucketId)) {
				continue;
			}
			// Each removed id is added to resetSet, the set ApplyReset takes to remove buckets by
			// id.
			resetSet.Add(bucket.bucketId);
			anyReset = true;
			mBuckets.RemoveAt(i);
		}
		if(anyReset) {
			UpdateTotalBalance();
		}
	}

	public void ApplyReset(HashSet<string> resetSet) {
		if(resetSet == null) {
			return;
		}
		bool anyReset = false;
		for(int i = mBuckets.Count - 1; i >= 0; --i) {
			var bucket = mBuckets[i];
			// Only buckets named in resetSet are removed, and the start bucket survives even if ""
			// is in the set.
			if(string.IsNullOrEmpty(bucket.bucketId) || !resetSet.Contains(bucket.bucketId)) {
				continue;
			}
			anyReset = true;
			mBuckets.RemoveAt(i);
		}
		if(anyReset) {
			UpdateTotalBalance();
		}
	}
}
