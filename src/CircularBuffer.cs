/*
 * Fixed-size ring of averageable elements. addElem overwrites the oldest slot, and average folds
 * the filled slots into a default-constructed T.
 */
using UnityEngine;

public interface iAverageable
{
	iAverageable average(iAverageable thisElem, iAverageable prevElem);
}

public class CircularBuffer<T> where T:iAverageable, new()
{
	private T[] mBuffer;
	int mCounter;
	int mSize;

	public CircularBuffer(int size)
	{
		mBuffer = new T[size];
		mSize = size;
		mCounter = 0;
	}

	public void addElem(T newElem)
	{
		mBuffer[mCounter] = newElem;
		// Wraps back to slot 0 after the last slot; with size 3 the slots fill in the order 0, 1,
		// 2, 0.
		mCounter = (++mCounter)%mSize;
	}

	public T average()
	{
		T ret = new T();
		T curElem;
	
		for(int i=0;i<mSize;i++)
		{
			curElem = mBuffer[i];

			if(curElem != null)
			{
				ret = (T)curElem.average(curElem, ret);
			}
			else
			{
				// Stops at the first empty slot, so before the ring wraps only the elements added
				// so far are averaged.
				break;
			}
		}

		return ret;
	}

	public int Count()
	{
		int i = 0;
		for (; i < mSize; ++i) {
			if(mBuffer[i]==null) {
				break;
			}
		}

		return i;
	}
}
