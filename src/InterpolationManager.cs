using UnityEngine;

/// <summary>
/// Physics moves objects in fixed steps; meshes drawn every frame are placed between the poses of the
/// last two steps. InterpolationAlpha is how far the frame is past the last fixed step, in steps: 0 at
/// the step, near 1 just before the next one.
/// </summary>
public static class InterpolationManager
{
	public static float InterpolationAlpha
	{
		get { return (Time.time - Time.fixedTime) / Time.fixedDeltaTime; }
	}
}
