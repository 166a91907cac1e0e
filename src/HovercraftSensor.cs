/*
 * Keeps the owning Hovercraft's mBodiesInRange in step with colliders entering and leaving this
 * trigger. It skips the player and the hovercraft's own body, and inserts each collider so that
 * all colliders of one rigidbody stay together.
 */
using UnityEngine;

public class HovercraftSensor : MonoBehaviour
{
	public Hovercraft			mHovercraft;

	void Start()
	{
		mHovercraft = transform.parent.GetComponent<Hovercraft>();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.tag == "Player")
		{
			return;
		}

		if (other == null ||
			other.attachedRigidbody == null ||
			other.attachedRigidbody == mHovercraft.mRigidbody)
		{
			return;
		}

		int index = 0;
		int bodiesCount = mHovercraft.mBodiesInRange.Count;
		Rigidbody body = other.attachedRigidbody;
		Rigidbody lastBody = null;

		// insert bodies to be sorted by body
		for (index = 0; index < bodiesCount; index++)
		{
			if (mHovercraft.mBodiesInRange[index].collider == other)
			{
				return;
			}

			// A group ends where the body changes; if the group that just ended was this body, the
			// insert goes there, at its end. A body not yet listed is appended.
			if (mHovercraft.mBodiesInRange [index].body != lastBody)
			{
				if (lastBody == body)
				{
					break;
				}
				lastBody = mHovercraft.mBodiesInRange [index].body;
			}
		}

		mHovercraft.mBodiesInRange.Insert(index, new Hovercraft.ColliderBodyPair(){ collider = other, body = body });
	}

	void OnTriggerExit(Collider other)
	{
		if (other.tag == "Player")
		{
			return;
		}

		int bodiesCount = mHovercraft.mBodiesInRange.Count;
		// Removes only the first pair that holds this collider.
		for (int index = 0; index < bodiesCount; ++index)
		{
			if (mHovercraft.mBodiesInRange[index].collider == other)
			{
				mHovercraft.mBodiesInRange.RemoveAt(index);
				break;
			}
		}
	}
}
