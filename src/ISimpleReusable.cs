/// <summary>
/// A plain object kept in a SimplePool: Reset clears it, links included, before it goes back.
/// </summary>
public interface ISimpleReusable
{
	void Reset();
}
