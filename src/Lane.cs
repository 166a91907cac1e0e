/*
 * Keeps the cars and collectables of one lane in lists sorted by position along the road, and
 * links each entry to its neighbours so callers can walk forward and back. EntryList pairs a
 * sorted List with a pool. Entries come from SpawnEntry, Insert places them with a linear scan,
 * GetNext and IndexOf find them by binary search, and Remove returns them to the pool. Car entries
 * read their position live from the car, while collectable entries keep the position given at
 * Init.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Lane
{
	/// <summary>
	/// EntryList sorts and searches by Position and Length, and calls _SetNext/_SetPrev to keep the
	/// links in list order.
	/// </summary>
	public interface IEntry<T> : ISimpleReusable
	{
		Lane Lane						{ get; }
		T Value							{ get; }
		IEntry<T> NextEntry				{ get; }
		IEntry<T> PrevEntry				{ get; }
		void	_SetNext(IEntry<T> e);
		void	_SetPrev(IEntry<T> e);
		float Position					{ get; }
		float Length					{ get; }
	}
	
	public class Entry<T> : ISimpleReusable, IEntry<T>
	{
        Lane		mLane;
		float		mPosition;
		float		mLength;
        T			mValue;

		Entry<T>	mNext;
		Entry<T>	mPrev;

		public Entry()
		{
		}

		/// <summary>
		/// Position and length are set only here and by Reset, so a collectable keeps its place in
		/// the sorted list.
		/// </summary>
		public void Init(Lane lane, float pos, float length, T value)
		{
            mLane			= lane;
			mPosition		= pos;
			mLength 		= length;
            mValue			= value;
		}

		public void Reset()
		{
            mLane		= null;
			mPosition	= mLength = 0;
			mValue		= default(T);

			mNext		= null;
			mPrev		= null;
		}

        public Lane Lane
        {
            get { return mLane; }
        }

		public T Value
		{
			get { return mValue; }
		}

		public IEntry<T> NextEntry
		{
			get { return mNext; }
		}

		public IEntry<T> PrevEntry
		{
			get { return mPrev; }
		}

		public void _SetNext(IEntry<T> e)
		{
			mNext = (Entry<T>)e;
		}

		public void _SetPrev(IEntry<T> e)
		{
			mPrev = (Entry<T>)e;
		}

		public float Position
		{
			get { return mPosition; }
		}

		public float Length
		{
			get { return mLength; }
		}
	}

	public class CarEntry : ISimpleReusable, IEntry<Car>
	{
	    Lane		mLane;
		Car			mCar;

		internal CarEntry	mNext;
		internal CarEntry	mPrev;

		public CarEntry()
		{
		}
		
		public void Init(Lane lane, Car car)
		{
		    mLane		= lane;
            mCar		= car;
		}
		
		public void Reset()
		{
		    mLane		= null;
		    mCar		= null;
		    mNext		= null;
		    mPrev		= null;
		}
		
	    public Lane Lane
	    {
            get { return mLane; }
	    }
	    
		public Car Value
		{
			get { return mCar; }
		}

		public Car Car
		{
			get { return mCar; }
		}

		public IEntry<Car> NextEntry
		{
			get { return mNext; }
		}
		
		public IEntry<Car> PrevEntry
		{
			get { return mPrev; }
		}
		
		public void _SetNext(IEntry<Car> e)
		{
			mNext = (CarEntry)e;
		}
		
		public void _SetPrev(IEntry<Car> e)
		{
			mPrev = (CarEntry)e;
		}

		public CarEntry Next
		{
			get { return mNext; }
		}

		public CarEntry Prev
		{
			get { return mPrev; }
		}

		/// <summary>
		/// Read live from the car, so it can differ from the value Insert sorted by; the list is
		/// not re-sorted when cars move.
		/// </summary>
		public float Position
		{
			get { return mCar.BahnPosition; }
		}

		public float Length
		{
			get { return mCar.length; }
		}
	}

	/// <summary>
	/// mEntries is kept in ascending Position order, and entries come from and return to mPool.
	/// </summary>
	public class EntryList<T, Entry>
		where Entry : IEntry<T>, new()
	{
		List<Entry>			mEntries		= new List<Entry>();
		SimplePool<Entry>	mPool			= new SimplePool<Entry>();

		public EntryList()
		{
		}
		
		public Entry SpawnEntry()
		{
			// Takes an entry from the pool without adding it to the list; initialise it, then call
			// Insert.
			return mPool.Spawn();
		}

		public int Count
		{
			get { return mEntries.Count; }
		}

		public Entry First
		{
			// An empty list gives default(Entry), which is null for the class entries used here.
			get { return (mEntries.Count == 0) ? default(Entry) : mEntries[0]; }
		}

		public Entry Last
		{
			get { return (mEntries.Count == 0) ? default(Entry) : mEntries[mEntries.Count - 1]; }
		}

		/// <summary>
		/// Gets the closest Entry located behind pos
		/// </summary>
		/// <param name="pos">Position.</param>
		public Entry GetNext(float pos)
		{
			// Finds the lowest index whose front end, Position + Length/2, lies beyond pos.
			// Example: entries at 10 and 20 with length 4 have front ends at 12 and 22, so pos 11
			// gives the entry at 10, pos 13 the one at 20, and pos 25 none.
			int lo = 0;
			int hi = mEntries.Count - 1;
			while (hi >= lo)
			{
				int mid = lo + (hi - lo) / 2;
				Entry e = mEntries[mid];
				if (pos < e.Position + e.Length * 0.5f)
					hi = mid - 1;
				else
					lo = mid + 1;
			}
			if (hi + 1 < mEntries.Count)
			{
				return mEntries[hi + 1];
			}
			return default(Entry);
		}

		public void Insert(Entry entry)
		{
			// The scan stops at the first greater Position, so equal positions go after existing
			// ones: inserting 10 into 5, 10 puts it last.
			int i = 0;
			for (i = 0; i <= mEntries.Count; i++)
			{
				if (i != mEntries.Count)
				{
					if (entry.Position >= mEntries[i].Position)
					{
						continue;
					}
				}
				mEntries.Insert(i, entry);

				if (i > 0)
				{
					Entry before = mEntries[i - 1];
					before._SetNext(entry);
					entry._SetPrev(mEntries[i - 1]);
				}

				if (i + 1 < mEntries.Count)
				{
					mEntries[i + 1]._SetPrev(entry);
					entry._SetNext(mEntries[i + 1]);
				}

				break;
			}
		}

		public int IndexOf(Entry entry)
		{
			// Binary search by position that matches by reference; returns -1 for null or when the
			// entry is not found.
			if (entry == null)
				return -1;

			int lo = 0;
			int hi = mEntries.Count - 1;
			while (hi >= lo)
			{
				int mid = lo + (hi - lo) / 2;
				Entry e = mEntries[mid];
				if (object.ReferenceEquals(entry, e))
					return mid;
				// Entries at the same position may stand on either side: look through the list.
				if (entry.Position == e.Position)
					return mEntries.IndexOf(entry);
				if (entry.Position < e.Position)
					hi = mid - 1;
				else
					lo = mid + 1;
			}
			return -1;
		}

		/// <summary>
		/// Removes the entry.
		/// </summary>
		/// <returns><c>true</c>, if entry has been removed, <c>false</c> otherwise.</returns>
		public bool Remove(Entry entry)
		{
			// When the entry is not in this list, returns false without unlinking it or pooling
			// it.
			int index = IndexOf(entry);
			if (index == -1)
				return false;

			if (entry.PrevEntry != null)
				entry.PrevEntry._SetNext(entry.NextEntry);
			if (entry.NextEntry != null)
				entry.NextEntry._SetPrev(entry.PrevEntry);

			mEntries.RemoveAt(index);
			mPool.Despawn(entry);

			return true;
		}
	}

	int							mLaneId;
	float						mLaneSpeed;
	float						mLaneOffset;

	EntryList<Car, CarEntry>	mEntries = new EntryList<Car, CarEntry>();

	EntryList<Collectable, Entry<Collectable>>	mCollectables =
		new EntryList<Collectable, Entry<Collectable>>();

	SpawnQueue					mQueueAhead = new SpawnQueue();
	SpawnQueue					mQueueBehind = new SpawnQueue();

	private bool				mBlocked;
	private int					mSpawnCounter;

	public bool Crashed;
	public int CrashCounter;

	public Lane(int laneId, float laneSpeed)
	{
		mLaneId			= laneId;
		mLaneSpeed		= laneSpeed;
		mLaneOffset		= 0;
	}

	public EntryList<Collectable, Entry<Collectable>> Collectables
	{
		get { return mCollectables; }
	}

	public void Crash()
	{
		if (Crashed)
			return;

		// Only the first call sets the counter to 2; later calls change nothing while Crashed
		// stays true.
		CrashCounter = 2;
		Crashed = true;
	}

	public CarEntry First
	{
		get { return mEntries.First; }
	}

	public CarEntry Last
	{
		get { return mEntries.Last; }
	}

	public bool Blocked
	{
		get { return mBlocked; }
		set	{ mBlocked = value; }
	}

	public int SpawnCounter
	{
		get { return mSpawnCounter; }
		set { mSpawnCounter = value; }
	}

	/// <summary>
	/// Gets the closest Car located below (at a higher x position) pos
	/// </summary>
	/// <param name="pos">Position.</param>
	public CarEntry GetNext(float pos)
	{
		return mEntries.GetNext(pos);
	}

	/// <summary>
	/// Check if there is a car rear end in x range [lo, hi]
	/// </summary>
	public bool HasCarInRange(float lo, float hi)
	{
		// Takes the first car whose front end is past lo and checks whether its rear end is below
		// hi. Example: with lo 0 and hi 10, a car at 12 with length 4 has its rear at 10, so the
		// result is false.
		CarEntry entry = GetNext(lo);
		if (entry == null)
			return false;

		return entry.Position - entry.Length * 0.5f < hi;
	}

	public Car GetNextCar(float pos)
	{
		CarEntry entry = GetNext(pos);
		if (entry == null)
			return null;

		return entry.Car;
	}

	public CarEntry InsertCarEntry(Car car)
	{
		CarEntry entry = mEntries.SpawnEntry();
		entry.Init(this, car);
		mEntries.Insert(entry);

		return entry;
	}

	public int UpdateCars(float time, List<Car> carList, int idx)
	{
		// Writes this lane's cars into carList from idx on, overwriting slots and appending past
		// the end. The returned index lets several lanes fill one list, and slots after it stay as
		// they were. Example: a list of 5, idx 3 and 4 cars fill slots 3 and 4, append 2 and
		// return 7.
		int carCount = carList.Count;

		CarEntry entry = mEntries.First;
		while (entry != null)
		{
			Car car = entry.Car;
			// A car whose ChangingEntry is this entry is not listed through this lane.
			if (object.ReferenceEquals(car.ChangingEntry, entry))
				car = null;
			
			entry = entry.Next;
			
			if (car != null)
			{
				if (idx >= carCount)
					carList.Add(car);
				else
				{
					carList[idx] = car;
				}
				++idx;
			}
		}
		return idx;
	}

	public int IndexOfCarEntry(CarEntry entry)
	{
		return mEntries.IndexOf(entry);
	}

	public bool RemoveCarEntry(CarEntry entry)
	{
		return mEntries.Remove(entry);
	}

	public int RemoveCollectablesInRange(float lo, float hi)
	{
		// Walks forward from the first collectable whose front end is past lo, calling DoCollect
		// on each one whose rear end is below hi, and returns how many there were.
		Lane.IEntry<Collectable> entry = mCollectables.GetNext(lo);
		int count = 0;
		while (entry != null)
		{
			if (entry.Position - entry.Length * 0.5f >= hi)
			{
				entry = null;
			}
			else
			{
				entry.Value.DoCollect();
				++count;
				entry = entry.NextEntry;
			}
		}
		return count;
	}

	public int LaneId
	{
		get { return mLaneId; }
	}
	
	public float LaneSpeed
	{
		get { return mLaneSpeed; }
	}

	public float LaneOffset
	{
		get { return mLaneOffset; }
		set { mLaneOffset = value; }
	}

	public SpawnQueue QueueAhead
	{
		get { return mQueueAhead; }
	}

	public SpawnQueue QueueBehind
	{
		get { return mQueueBehind; }
	}
}
