using System.Collections.Generic;

/// <summary>
/// Pool of plain objects. Spawn hands out a kept object or a new one; Despawn resets the object and
/// keeps it for the next Spawn. Despawning null does nothing.
/// </summary>
public class SimplePool<T> where T : ISimpleReusable, new()
{
	private Stack<T> mFree = new Stack<T>();

	public T Spawn()
	{
		return mFree.Count > 0 ? mFree.Pop() : new T();
	}

	public void Despawn(T obj)
	{
		if (obj == null)
			return;

		obj.Reset();
		mFree.Push(obj);
	}
}
