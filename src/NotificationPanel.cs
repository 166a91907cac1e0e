/*
 * Shows queued notifications one at a time on a single panel. Each one flips in, holds, flips out,
 * and is followed by a short hidden cool-off. A single timer, mTime, counts down through these
 * phases, and NotificationQueuedOrShowing reads it.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class NotificationPanel : MonoBehaviour
{
	private struct QueuedNotification
	{
		public float duration;

		public System.Action action;
	}

	private static NotificationPanel	msInstance = null;

	private	GameObject					mPanel;

	public CanvasRenderer					panel;
	public AudioSource					chime;

	private float						coolOffTime = 0.25f;
	private float						floatInDuration = 0.25f;
	private float						achievementDuration = 2.0f;

	private float						mTime;
	private float						mCurDuration;

	private Queue<QueuedNotification>	mQueue = new Queue<QueuedNotification>();

	public static NotificationPanel Instance { get { return msInstance; } }

	void Awake()
	{
		// The most recently awakened panel becomes the instance; OnDestroy clears it only if it is
		// still this one.
		msInstance = this;

		mPanel = panel.gameObject;
	}

	void OnDestroy()
	{
		if (msInstance == this)
			msInstance = null;
	}

	// Use this for initialization
	void Start()
	{
		mPanel.SetActive(false);
		// Starts at the edge of the cool-off, so the first queued item shows once one frame's
		// deltaTime has passed.
		mTime = -coolOffTime;
	}

	void Update()
	{
		mTime -= Time.deltaTime;

		if (mTime < 0.0f)
		{
			// A new item starts only after mTime drops below -coolOffTime. Otherwise the panel is
			// hidden during the cool-off.
			if ((mTime < -coolOffTime) && (mQueue.Count > 0))
			{
				QueuedNotification	next = mQueue.Dequeue();

				mPanel.SetActive(true);
				chime.Play();
				// With a duration of 2 and floatIn of 0.25, mTime becomes 2.5 and mCurDuration
				// 2.25. The panel flips in from 2.5 down to 2.25, holds until 0.25, and flips out
				// as mTime reaches 0.
				mTime = next.duration + (floatInDuration * 2);
				mCurDuration = next.duration + floatInDuration;

				if (next.action != null)
					next.action();
			}
			else
			{
				mPanel.SetActive(false);
				return;
			}
		}

		// Below floatInDuration the panel turns from 0 to 90 degrees as mTime falls to 0. Above
		// mCurDuration it turns from 90 back to 0 over the opening quarter second.
		if (mTime < floatInDuration)
		{
			mPanel.transform.localRotation = Quaternion.Euler(0.0f, Mathf.Lerp(90.0f, 0.0f, mTime / floatInDuration), 0.0f);
		}
		else if (mTime < mCurDuration)
		{
			// full
			mPanel.transform.localRotation = Quaternion.identity;
		}
		else
			mPanel.transform.localRotation = Quaternion.Euler(0.0f, Mathf.Lerp(0.0f, 90.0f, (mTime - mCurDuration) / floatInDuration), 0.0f);
	}

	public void QueueAchievementNotification()
	{
		mQueue.Enqueue(new QueuedNotification
		{
			duration = achievementDuration,
			action = () => { }
		});
	}

	public static bool NotificationQueuedOrShowing
	{
		get
		{
			if (msInstance == null)
				return false;

			// Counts as showing while mTime is positive, which excludes the hidden cool-off.
			return (msInstance.mQueue.Count > 0) || (msInstance.mTime > 0.0f);
		}
	}
}
