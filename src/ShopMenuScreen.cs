/*
 * Holds scene references to a store panel and a status text.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopMenuScreen : MonoBehaviour
{
	public StorePanel storePanel;

	public Text statusText;
}
