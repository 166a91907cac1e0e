/*
 * Unlockable item exposing an item id, a key and an integer price.
 */
using UnityEngine;

public interface IUnlockable
{
	string itemId {
		get;
	}

	string key {
		get;
	}

	int price {
		get;
	}
}
