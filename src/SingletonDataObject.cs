using System;
using UnityEngine;
using UniRx;


/// <summary>
/// A singleton object to let you access read-only objects of custom types.
/// Should be used very rarely and only with objects that definitely will
/// never change their state.
/// </summary>
public class SingletonDataObject<T> : ScriptableObject where T : SingletonDataObject<T>
{
	/// <summary>
	/// One shared slot for each closed type T. Calling MakeActive on another instance replaces the
	/// active one.
	/// </summary>
	protected static ReactiveProperty<T> msActive = new ReactiveProperty<T>();
	public static T Active { get { return msActive.Value; } }
	/// <summary>
	/// Null values are filtered out, so subscribers wait until an instance is active.
	/// </summary>
	public static IObservable<T> ActiveAsObservable { get { return msActive.Where(obj => obj != null); } }
	/// <summary>
	/// Completes after the first non-null active instance.
	/// </summary>
	public static IObservable<T> FirstActive { get { return ActiveAsObservable.First(); } }

	public void MakeActive() {
		msActive.Value = (T)this;
	}
}
