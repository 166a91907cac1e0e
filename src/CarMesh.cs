using UnityEngine;

/// <summary>
/// Marks the mesh object of a car model (CarModel.Mesh, Car.carMesh).
/// </summary>
public class CarMesh : MonoBehaviour
{
}
