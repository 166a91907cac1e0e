/*
 * Player data entry with a key and key name, round-tripped through a data string, and reset
 * operations taking a set of strings.
 */
using UnityEngine;
using System.Collections.Generic;
using UniRx;

public interface IPlayerDataEntry
{
	string key {
		get;
	}

	string keyName {
		get;
	}

	void UpdateFromDataString( string data );

	string ToDataString();

	void ForceReset( HashSet<string> resetSet );

	void ApplyReset( HashSet<string> resetSet );
}
