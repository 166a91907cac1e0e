using UnityEngine;

public class CrashTrigger : MonoBehaviour
{
	void OnTriggerEnter( Collider collider )
	{		
		Car	car = collider.GetComponent<Car>();
        // check that we found a car, and that it's not already crashed...
		if(car != null && !car.HasCrashed)
		{ 
			car.Crash( 0 );
		}
	}
}
