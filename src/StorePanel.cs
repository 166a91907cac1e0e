/*
 * Has no members; ShopMenuScreen refers to it by type.
 */
using UnityEngine;

public class StorePanel : MonoBehaviour
{

}
