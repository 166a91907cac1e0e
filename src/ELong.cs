/// <summary>
/// A coin count. It holds a plain long and converts to and from long both ways, so +, comparisons
/// and the calls taking a long work as they do on long.
/// </summary>
public struct ELong
{
	private long mValue;

	public ELong(long value)
	{
		mValue = value;
	}

	public static implicit operator ELong(long value)
	{
		return new ELong(value);
	}

	public static implicit operator long(ELong value)
	{
		return value.mValue;
	}

	public override string ToString()
	{
		return mValue.ToString();
	}
}
