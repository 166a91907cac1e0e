using System.Collections.Generic;

/// <summary>
/// Cars waiting to be spawned at one end of a lane; the first is spawned once the road reaches it.
/// Elements come from a shared pool and go back to it when removed or cleared.
/// </summary>
public class SpawnQueue
{
	/// <summary>
	/// One queued car: its prefab, road position (without the lane offset), length and variant seed.
	/// </summary>
	public class Element : ISimpleReusable
	{
		public float pos;
		public float length;
		public Car prefab;
		public int seed;

		public static Element Spawn()
		{
			return msPool.Spawn();
		}

		public void Init(float pos, float length, Car prefab, int seed)
		{
			this.pos = pos;
			this.length = length;
			this.prefab = prefab;
			this.seed = seed;
		}

		public void Reset()
		{
			pos = length = 0f;
			prefab = null;
			seed = 0;
		}
	}

	private static SimplePool<Element> msPool = new SimplePool<Element>();

	private LinkedList<Element> mElements = new LinkedList<Element>();

	public bool Empty
	{
		get { return mElements.Count == 0; }
	}

	/// <summary>
	/// null when empty
	/// </summary>
	public Element First
	{
		get { return mElements.Count == 0 ? null : mElements.First.Value; }
	}

	public void AddFirst(Element e)
	{
		mElements.AddFirst(e);
	}

	public void RemoveFirst()
	{
		if (mElements.Count == 0)
			return;

		msPool.Despawn(mElements.First.Value);
		mElements.RemoveFirst();
	}

	public void Clear()
	{
		foreach (Element e in mElements)
			msPool.Despawn(e);
		mElements.Clear();
	}
}
