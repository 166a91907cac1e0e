using UnityEngine;
using UnityEngine.EventSystems;
using UniRx;

/// <summary>
/// Description: This interface provides the structure to easily compute averages
/// </summary>
public interface iAverageable
{
	/// <summary>
	/// Description: average the given objects and return the result.
	/// </summary>
	/// <param name="a">The first value.</param>
	/// <param name="b">The second value.</param>
	iAverageable average( iAverageable a, iAverageable b );
}
