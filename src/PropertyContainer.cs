using UniRx;

/// <summary>
/// One named property of a ReactivePropertyContainer. The typed ReactiveProperty is made on first
/// read by the container's IPropertyFactory, so a property looked up by name only (GetProperty)
/// gets its type from the first accessor used. ResetValue puts every made property back to its
/// default.
/// </summary>
public class PropertyContainer
{
	public enum ValueType
	{
		None,
		Long,
		Int,
		Bool,
		String,
		StringArray
	}

	private IPropertyFactory mFactory;
	private string mName;
	private object mDefaultValue;

	private ReactiveProperty<long> mLong;
	private ReactiveProperty<int> mInt;
	private ReactiveProperty<bool> mBool;
	private ReactiveProperty<string> mString;
	private ReactiveProperty<string[]> mStringArray;

	public PropertyContainer(IPropertyFactory factory, string name) : this(factory, name, ValueType.None, null)
	{
	}

	/// <summary>
	/// The type tells which accessor the container reads; the default must be of that type, and
	/// null means the factory's default (0, false, "" or null).
	/// </summary>
	public PropertyContainer(IPropertyFactory factory, string name, ValueType type, object defaultValue)
	{
		mFactory = factory;
		mName = name;
		mDefaultValue = defaultValue;
	}

	public ReactiveProperty<long> Long
	{
		get
		{
			if (mLong == null) mLong = mFactory.CreateLongProperty(mName, DefaultLong);
			return mLong;
		}
	}

	public ReactiveProperty<int> Int
	{
		get
		{
			if (mInt == null) mInt = mFactory.CreateIntProperty(mName, DefaultInt);
			return mInt;
		}
	}

	public ReactiveProperty<bool> Bool
	{
		get
		{
			if (mBool == null) mBool = mFactory.CreateBoolProperty(mName, DefaultBool);
			return mBool;
		}
	}

	public ReactiveProperty<string> String
	{
		get
		{
			if (mString == null) mString = mFactory.CreateStringProperty(mName, DefaultString);
			return mString;
		}
	}

	public ReactiveProperty<string[]> StringArray
	{
		get
		{
			if (mStringArray == null) mStringArray = mFactory.CreateStringArrayProperty(mName, DefaultStringArray);
			return mStringArray;
		}
	}

	long DefaultLong { get { return mDefaultValue is long ? (long)mDefaultValue : 0L; } }
	int DefaultInt { get { return mDefaultValue is int ? (int)mDefaultValue : 0; } }
	bool DefaultBool { get { return mDefaultValue is bool && (bool)mDefaultValue; } }
	string DefaultString { get { return mDefaultValue as string ?? ""; } }
	string[] DefaultStringArray { get { return mDefaultValue as string[]; } }

	/// <summary>
	/// Only the properties already made are reset; the others will start from the default anyway.
	/// </summary>
	public void ResetValue()
	{
		if (mLong != null) mLong.Value = DefaultLong;
		if (mInt != null) mInt.Value = DefaultInt;
		if (mBool != null) mBool.Value = DefaultBool;
		if (mString != null) mString.Value = DefaultString;
		if (mStringArray != null) mStringArray.Value = DefaultStringArray;
	}
}
