/*
 * Holds public delegate fields that other code assigns, along with handlers that invoke them. Each
 * handler calls its delegate only when one is set, so events with no subscriber are dropped.
 */
using UnityEngine;

public class UserInputHandler : MonoBehaviour
{
    public delegate void SwipeUpCallback();

    public delegate void DoubleTapCallback();

    public delegate void TapCallback();

    public delegate void DoActionCallback();

    public delegate void OnCarCrashedWithPlayerCallback(Car car);

    public delegate void OnCollisionEnterCallback(Collision coll);

    public SwipeUpCallback swipeUp;
    public DoubleTapCallback doubleTap;
    public TapCallback tap;
    public DoActionCallback doAction;
    public OnCarCrashedWithPlayerCallback carCrashed;
    public OnCollisionEnterCallback onCollision;


    void DoAction()
    {
        if (doAction != null)
        {
            doAction();
        }
    }

    void HandleTap()
    {
        if (tap != null)
        {
            tap();
        }
    }

    void HandleDoubleTap()
    {
        if (doubleTap != null)
        {
            doubleTap();
        }
    }

    void OnSwipeUp()
    {
        if (swipeUp != null)
        {
            swipeUp();
        }
    }

    /// <summary>
    /// Unity sends this on a physics contact, and the Collision is passed on unchanged.
    /// </summary>
    void OnCollisionEnter(Collision coll)
    {
        if (onCollision != null)
        {
            onCollision(coll);
        }
    }

    // Event called when another car collides with the player
    void OnCarCrashedWithPlayer(Car car)
    {
        // The crashing car is passed through so the subscriber knows which car hit the player.
        if (carCrashed != null)
        {
            carCrashed(car);
        }
    }
}
