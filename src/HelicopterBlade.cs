using UnityEngine;

public class HelicopterBlade : MonoBehaviour {
    public float rotSpeed = 10;

    void Update()
    {
        // Spins about the local Y axis by rotSpeed degrees per second.
        transform.Rotate(0, rotSpeed * Time.deltaTime, 0, Space.Self);
    }
}
