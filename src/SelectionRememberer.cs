using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a button next to a list of buttons and remembers the last selected list entry: moving
/// from this button into the list goes back to that entry instead of the list's first one.
/// </summary>
public class SelectionRememberer : MonoBehaviour
{
	public Button lastSelected { get; set; }

	/// <summary>
	/// Points every navigation link of this button that leads into the list (to a sibling of
	/// lastSelected) at lastSelected.
	/// </summary>
	public void OnSelect()
	{
		Selectable selectable = GetComponent<Selectable>();
		if (selectable == null || lastSelected == null)
			return;

		Transform list = lastSelected.transform.parent;
		Navigation n = selectable.navigation;
		if (IsInList(n.selectOnUp, list)) n.selectOnUp = lastSelected;
		if (IsInList(n.selectOnDown, list)) n.selectOnDown = lastSelected;
		if (IsInList(n.selectOnLeft, list)) n.selectOnLeft = lastSelected;
		if (IsInList(n.selectOnRight, list)) n.selectOnRight = lastSelected;
		selectable.navigation = n;
	}

	static bool IsInList(Selectable target, Transform list)
	{
		return target != null && target.transform.parent == list;
	}
}
