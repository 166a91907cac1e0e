using UnityEngine;
using UniRx;

#region -------------------- TAG INTERFACES --------------------
/*
 [2016/8/6] Tag interfaces for classes - allows generic parameters be bound to types
 */
internal interface ISingletonMonoBehaviour
{
	/// <summary>
	/// Internal, so only types in this assembly can carry this tag.
	/// </summary>
	bool isSingletonObject{ get; }
}
#endregion // -------------------- TAG INTERFACES --------------------
