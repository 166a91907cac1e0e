/*
 * Contract for an object exposing one parameterless Bake operation.
 */
using UnityEngine;

public interface IBakeable
{
	void Bake();
}
