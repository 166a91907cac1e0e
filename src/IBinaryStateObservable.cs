using System;
using UnityEngine;
using UniRx;

/// <summary>
/// Two-state flag that exposes its current value plus streams for its changes.
/// </summary>
public interface IBinaryStateObservable
{
	#region ATTRIBUTES

	/// <summary>
	/// Current state; the three streams below report changes to this value.
	/// </summary>
	bool Enabled{ get; }

	#endregion

	#region OBSERVABLES

	#region EVENTS

	//@USAGE: Called when the GUI toggle command changes value no matter the origin of the command.
	IObservable<bool> Changed{ get; }

	//@USAGE: Called when the GUI toggle command changes value from disabled to enabled no matter the origin of the command.
	IObservable<bool> OnEnable{ get; }

	//@USAGE: Called when the GUI toggle command changes value from enabled to disabled no matter the origin of the command.
	IObservable<bool> OnDisable{ get; }

	#endregion

	#endregion
}
