/*
 * Spins the object each frame at speed degrees per second about its local axes; for example
 * (0,90,0) gives a quarter turn per second.
 */
using UnityEngine;

public class Rotating : MonoBehaviour
{
	public Vector3	speed = Vector3.zero;

	public void moveTillVisible()
	{
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(GameCamera.mainCamera);

		// Objects without a collider are never moved.
		if(gameObject.GetComponent<Collider>()!= null && !GeometryUtility.TestPlanesAABB(planes, gameObject.GetComponent<Collider>().bounds))
		{
			transform.localPosition = new Vector3(0.4f,0,-2.5f);
		}
	}

    void Update()
    {
        transform.Rotate(speed * Time.deltaTime, Space.Self);
    }
}
