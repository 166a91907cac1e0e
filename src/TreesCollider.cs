/*
 * Reacts to collisions, ignoring any collider tagged "Sensor". A Player-tagged object sets
 * treeCrashed, and treesCrashed grows by one per collision that reaches a collider of this object
 * not hit before.
 */
using System.Collections.Generic;
using UnityEngine;

public class TreesCollider : MonoBehaviour {
	

	
	public static readonly float treeRadius = 0.6f;
	public static readonly float treeRadiusSq = treeRadius * treeRadius;
	
	
	private bool		mDidCollide = false;
	
	private List<Collider>		mColliders = new List<Collider>();

	private void OnCollisionEnter(Collision col)
	{
		if( col.collider.CompareTag("Sensor") )
		{
			return;
		}

		//Is this a crash?
		if( col.gameObject.CompareTag("Player") )
		{
			PlayerCar.active.treeCrashed = true;
		}

		bool didCollide = false;

		Collider lastCollider = null;

		int 		numContacts = col.contacts.Length;

		for( int i = 0; i < numContacts; ++i )
		{
			Collider		collider = col.contacts[i].thisCollider;
		
			// mColliders is never cleared, so each of this object's colliders can count toward a
			// crash only once. lastCollider skips repeats from consecutive contacts.
			if( collider == lastCollider || mColliders.Contains(collider) == true )
			{
				continue;
			}
			
			mColliders.Add( collider );

			didCollide = true;

			lastCollider = collider;
		}
		
		if( didCollide == false )
			return;


		if( PlayerCar.active != null )
			PlayerCar.active.treesCrashed++;


		this.mDidCollide = true;
	}
}
