/*
 * Each physics step moves a rigidbody's height offset up, or down if reverse, at liftSpeed per
 * second, clamped to 0..liftMax; the defaults reach the top in 10 seconds.
 */
using UnityEngine;


public class CarTestPillar : MonoBehaviour {
	public bool reverse;

	private Rigidbody mRigidbody;
	private Vector3   mInitialPos;
	
	private float mCurPos;
	public float liftMax = 1f;
	public float liftSpeed = 0.1f;
	public bool active = true;
	
	// Use this for initialization
	void Awake () {
		mRigidbody = GetComponent<Rigidbody>();
	}

    void Start() {
        mInitialPos = transform.position;
    }
	
	void FixedUpdate () {
		if(active) {
			var curMove = Time.deltaTime * liftSpeed;
			if(!reverse) {
				mCurPos += curMove;
			} else {
				mCurPos -= curMove;
			}
			
			if(mCurPos < 0f) mCurPos = 0f;
			if(mCurPos > liftMax) mCurPos = liftMax;
		}

		// Reapplied even when inactive, holding the last offset.
		var outPos = mInitialPos;
		outPos.y += mCurPos;
		
		mRigidbody.MovePosition(outPos);
	}
}
