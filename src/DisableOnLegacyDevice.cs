/*
 * Deactivates this game object at Awake on legacy devices.
 */
using UnityEngine;

public class DisableOnLegacyDevice : MonoBehaviour {

	void Awake()
	{
		if(GameSession.IsLegacyDevice())
		{
			gameObject.SetActive(false);
		}
	}

}
