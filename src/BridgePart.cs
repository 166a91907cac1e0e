using UnityEngine;

public class BridgePart : MonoBehaviour
{
    public Transform transition;

    private void Awake()
    {
        // Hidden by default; only SetTransition shows it, and despawn hides it again for pool
        // reuse.
        transition.gameObject.SetActive(false);
    }

    private void OnDespawned()
    {
        transition.gameObject.SetActive(false);
    }

    private static readonly Quaternion kRotation180 = Quaternion.Euler(0.0f, 180.0f, 0.0f);

    public void SetTransition(bool prevPartIsBridge, bool nextPartIsBridge)
    {
        float sign;
        Quaternion rotation;

        // Don't display a transition?
        if (nextPartIsBridge)
        {
            if (prevPartIsBridge) // Both next and prev parts are bridges? then skip the transition.
            {
                transition.gameObject.SetActive(false);
                return;
            }
            // Only the next part is a bridge? Then just do the transition (in absolute coords - this will be the only transition).
            sign = -1.0f;
            rotation = Quaternion.identity;
        }
        else
        {
            // Otherwise, do a relative transition (rotate it 180 and set a negated z value).
            // This could be the second transition belonging to a bridged sequence.
            sign = +1.0f;
            rotation = kRotation180;
        }

        Vector3 p = transition.localPosition;
        // Abs then sign places the transition at a fixed end whatever its authored z. A -z entry
        // faces forward and a +z exit is turned 180 degrees.
        p.z = Mathf.Abs(p.z) * sign;
        transition.localPosition = p;
        transition.localRotation = rotation;
        transition.gameObject.SetActive(true);
    }
}
