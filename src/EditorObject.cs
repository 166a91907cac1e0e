/*
 * Deactivates its own game object as soon as the component wakes.
 */
using UnityEngine;

public class EditorObject : MonoBehaviour
{
	void Awake()
	{
		gameObject.SetActive(false);
	}
}
