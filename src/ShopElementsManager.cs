using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The shop's button group; knows the value pack, the offer selected first when the shop opens
/// for key or remote input.
/// </summary>
public class ShopElementsManager : MonoBehaviour
{
	[SerializeField]
	private GameObject m_ValuePack;

	/// <summary>
	/// The value pack when set and active, else the group's first active button.
	/// </summary>
	public GameObject GetValuePack()
	{
		if (m_ValuePack != null && m_ValuePack.activeInHierarchy)
			return m_ValuePack;

		foreach (Selectable item in GetComponentsInChildren<Selectable>())
			return item.gameObject;
		return null;
	}
}
