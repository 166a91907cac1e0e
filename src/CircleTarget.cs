using UnityEngine;

/// <summary>
/// Sits on the crash camera rig next to CrashCamController and keeps track of what the camera circles:
/// target is the object the crash camera follows now (null when it follows none), lastTarget the one it
/// followed before, so an effect can still be placed there after the camera has let go.
/// </summary>
public class CircleTarget : MonoBehaviour
{
	private CrashCamController mController;
	private Transform mTarget;
	private Transform mLastTarget;

	public Transform target { get { return mTarget; } }
	public Transform lastTarget { get { return mLastTarget; } }

	void Awake()
	{
		mController = GetComponent<CrashCamController>();
	}

	void LateUpdate()
	{
		if (mController == null)
			return;

		Transform current = mController.target;
		if (current != mTarget)
		{
			if (mTarget != null)
				mLastTarget = mTarget;
			mTarget = current;
		}
	}
}
