using UnityEngine;
/*
Purpose: to unify the UI's through common interface.
*/
public delegate void OnPlayPress();
public delegate void OnCancelled();

public interface RewardedVideoUI
{
	/// <summary>
	/// Every Show call supplies its own play and cancel callbacks.
	/// </summary>
	void Show( OnPlayPress playPressed, OnCancelled resumeRegularExecution );
}
