/*
 * Drives every child Animator at a speed that shrinks as progress nears 1, so the animation eases
 * to a stop. At start it also stretches the CopLight blink interval by the inverse of speed.
 */
using UnityEngine;

public class AnimationController : MonoBehaviour {
    public CopLight copLight;

	public float speed = 0.1f;
    float mCurSpeed;
    Animator[] mAnimators;

    float mCurTime;
    public float animationDuration = 2.0f;

	// Use this for initialization
	void Start () {
        mAnimators = GetComponentsInChildren<Animator>();
        mCurTime = 0;
        mCurSpeed = speed;

        UpdateAnimators();
        
        //adjust speed
        copLight.interval /= speed;
	}
	
	// Update is called once per frame
	void Update () {
        mCurTime += Time.deltaTime * mCurSpeed;

        // Loading progress minus 0.5 can push progress ahead of elapsed time. For example, speed
        // 0.1 at progress 0.25 gives mCurSpeed 0.075, and progress of 1 or more freezes the
        // animators.
        var curProgress = Mathf.Max(mCurTime / animationDuration, Preloader.LoadingProgress-0.5f);
        var remainingProgress = 1.0f - curProgress;

        if(remainingProgress > 0) {
            mCurSpeed = remainingProgress * speed;
        } else {
            mCurSpeed = 0;
        }

        UpdateAnimators();
	}

    void UpdateAnimators() {
        for(int i=0; i<mAnimators.Length; i++) {
            mAnimators[i].speed = mCurSpeed;
        }
    }
}
