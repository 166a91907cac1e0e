using System.Collections.Generic;

/// <summary>
/// Values ordered by key, smallest key first (a binary heap). Declared in the global namespace, so it
/// is the PriorityQueue that files importing System.Collections.Generic get. Nothing in the game
/// enqueues (Autobahn only peeks and dequeues), so there is no Enqueue.
/// </summary>
public class PriorityQueue<TKey, TValue>
{
	private List<KeyValuePair<TKey, TValue>> mHeap = new List<KeyValuePair<TKey, TValue>>();
	private IComparer<TKey> mComparer = Comparer<TKey>.Default;

	public bool IsEmpty
	{
		get { return mHeap.Count == 0; }
	}

	/// <summary>
	/// The entry with the smallest key; throws when empty.
	/// </summary>
	public KeyValuePair<TKey, TValue> Peek()
	{
		if (mHeap.Count == 0)
			throw new System.InvalidOperationException("PriorityQueue is empty");
		return mHeap[0];
	}

	/// <summary>
	/// Removes the entry with the smallest key and returns its value; throws when empty.
	/// </summary>
	public TValue DequeueValue()
	{
		TValue value = Peek().Value;

		int last = mHeap.Count - 1;
		mHeap[0] = mHeap[last];
		mHeap.RemoveAt(last);

		// Sift down: the moved entry sinks below its smaller child until both children are larger.
		int i = 0;
		while (true)
		{
			int smallest = i;
			int left = 2 * i + 1;
			int right = left + 1;
			if (left < mHeap.Count && Less(left, smallest))
				smallest = left;
			if (right < mHeap.Count && Less(right, smallest))
				smallest = right;
			if (smallest == i)
				break;
			Swap(i, smallest);
			i = smallest;
		}

		return value;
	}

	private bool Less(int a, int b)
	{
		return mComparer.Compare(mHeap[a].Key, mHeap[b].Key) < 0;
	}

	private void Swap(int a, int b)
	{
		KeyValuePair<TKey, TValue> tmp = mHeap[a];
		mHeap[a] = mHeap[b];
		mHeap[b] = tmp;
	}
}
