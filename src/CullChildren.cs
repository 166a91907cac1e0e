/*
 * Each frame, deactivates every child captured at Start whose position plus centerOffset is at or
 * beyond cullingDistance from the main game camera, and reactivates it once it is back in range.
 */
using UnityEngine;

public class CullChildren : MonoBehaviour {

	public float cullingDistance = 300.0f;
	public Vector3 centerOffset = Vector3.zero;

	Transform[] mChildren;

	private Terrain GetNeighbor(string prefix, int x, int y)
	{
		Transform neighbor = transform.Find(string.Format("{0}{1}_{2}", prefix, x, y));
		if (neighbor!=null)
		{
			return neighbor.GetComponent<Terrain>();
		}
		return null;
	}

	void Start () {
		Transform my = transform;
		mChildren = new Transform[my.childCount];
		for(int i=0; i<mChildren.Length;i++) {
			mChildren[i] = my.GetChild(i);
		}
	}
	
	// Update is called once per frame
	void Update () {
		if(mChildren==null)
			return;
		Vector3 camPos = GameCamera.mainCameraTransform.position;
		// Comparing squared lengths avoids a square root: the default of 300 gives a threshold of
		// 90000.
		float cdSquare = cullingDistance * cullingDistance;
		Transform my = transform;
		foreach(Transform tr in mChildren) {
			if(tr==my)
				continue;
			float v = (tr.position + centerOffset - camPos).sqrMagnitude ;
			tr.gameObject.SetActive(v < cdSquare);
		}
		
	}
}
