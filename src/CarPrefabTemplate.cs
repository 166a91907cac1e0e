using UnityEngine;

/// <summary>
/// Marks the prefab a car model's prefab is built from (CarModel.PrefabTemplate).
/// </summary>
public class CarPrefabTemplate : MonoBehaviour
{
}
