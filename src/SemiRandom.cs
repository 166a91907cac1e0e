/// <summary>
/// Seeds for repeatable random choices, such as the variant of a queued car
/// (SpawnQueue.Element.seed). Seeds are drawn from 0 to MaxSeed - 1.
/// </summary>
public static class SemiRandom
{
	public static int MaxSeed
	{
		get { return int.MaxValue; }
	}
}
