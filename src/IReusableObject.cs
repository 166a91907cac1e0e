/*
 * Reusable object with an integer instance id and calls to invalidate the current instance or
 * begin a new one.
 */
using UnityEngine;

public interface IReusableObject
{
	int InstanceId{ get; }

	void _InvalidateInstance();

	void _NewInstance();
}
