/*
 * Road pickup trigger: when a PlayerCar's collider enters, it sends OnCollected to this object's
 * components, such as Coin or CollectableRocket, and hides itself. On despawn it unregisters from
 * its AutobahnPart and its lane's entry list.
 */
using UnityEngine;

public class Collectable : MonoBehaviour
{
    public float length = 30.0f;
    public float distributionFact = 1.0f;

    private AutobahnPart mPart;
    private Lane.Entry<Collectable> mEntry;

    private bool mCollected;

    void OnSpawned()
    {
        mCollected = false;
    }

    void OnDespawned()
    {
        if (mPart != null)
        {
            mPart.RemoveCollectable(this);
            mPart = null;
        }
        if (mEntry != null)
        {
            mEntry.Lane.Collectables.Remove(mEntry);
            mEntry = null;
        }
    }

    public void Init(AutobahnPart part, Lane.Entry<Collectable> entry)
    {
        mPart = part;
        mEntry = entry;
    }

    /// <summary>
    /// Clears the part so a later despawn skips RemoveCollectable.
    /// </summary>
    public void ReleaseFromPart()
    {
        mPart = null;
    }

    public void DoCollect()
    {
        gameObject.SetActive(false);
        mCollected = true;
    }

    public void OnTriggerEnter(Collider other)
    {
        // The flag stops a second trigger from collecting again before the next spawn.
        if (mCollected)
            return;

        PlayerCar pc = other.GetComponent<PlayerCar>();

        if (pc == null)
            return;

        gameObject.SendMessage("OnCollected", pc, SendMessageOptions.DontRequireReceiver);

        DoCollect();
    }
}
