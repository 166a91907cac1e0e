/*
 * Aims this object at a target car after each frame's movement, and does nothing while no target
 * is set.
 */
using UnityEngine;
using EasyEditor;

public class CarTestCamera : MonoBehaviour
{
    public Transform carTransform;
    [Inspector]
    public void LookAtCar()
    {
        if (carTransform == null)
        {
            return;
        }
        transform.LookAt(carTransform);
    }
    public void LateUpdate()
    {
        LookAtCar();
    }
}
