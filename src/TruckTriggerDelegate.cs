/*
 * Passes trigger entries on this object to the assigned Truck, and does nothing when none is set.
 */
using UnityEngine;

public class TruckTriggerDelegate : MonoBehaviour {

    public Truck Delegate;

    public void OnTriggerEnter(Collider other) {
        if (Delegate != null)
            Delegate.OnTriggerEnter(other);
    }

}
