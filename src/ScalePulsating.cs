/*
 * Pulses the uniform scale from minScale up to maxScale and back, then holds at minScale before
 * repeating.
 */
using UnityEngine;

public class ScalePulsating : MonoBehaviour {

	public float minScale = 1.0f;
	public float maxScale = 1.5f;
	public float interval = 1.0f;

	private float mCur;

	void Start () {
		mCur = 0.0F;
	}

	void Update () {

		float newScale = minScale;

		// mCur gains 2 per interval, so with interval 1 the object grows for 0.5 s, shrinks for
		// 0.5 s and rests for 0.5 s.
		mCur += (Time.deltaTime / interval) * 2.0f;
		if(mCur > 3.0f )
		{
			mCur = 0.0F;
		}

		if(mCur < 1.0f)
		{
			newScale = Mathf.Lerp(minScale,maxScale,mCur);
		}
		else if(mCur < 2.0f)
		{
			newScale = Mathf.Lerp(maxScale,minScale,mCur-1);
		}

		transform.localScale = new Vector3(newScale,newScale,newScale);
	}
}
