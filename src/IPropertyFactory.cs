/*
 * Factory for key-named reactive properties of long, int, bool, string and string-array type, each
 * taking an optional default.
 */
using System;
using UniRx;

public interface IPropertyFactory
{
	ReactiveProperty<Int64> CreateLongProperty( string key, Int64 defaultValue = 0 );
	ReactiveProperty<int> CreateIntProperty( string key, int defaultValue = 0 );
	ReactiveProperty<bool> CreateBoolProperty( string key, bool defaultValue = false );
	ReactiveProperty<string> CreateStringProperty( string key, string defaultValue = "" );
	/// <summary>
	/// Unlike the other methods, its default is null, so implementations get null rather than an
	/// array when callers omit it.
	/// </summary>
	ReactiveProperty<string[]> CreateStringArrayProperty( string key, string[] defaultValue = null );
}
