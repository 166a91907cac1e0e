/*
 * Mutes or restores all audio by following the muted preference, and exposes the latest awake
 * instance through Active.
 */
using UnityEngine;
using UniRx;

public class AudioVolumeController : MonoBehaviour 
{
	private static AudioVolumeController msActive;
	public static AudioVolumeController Active { get { return msActive; } }

	private void Awake()
	{
		msActive = this;
	}

	private void Start()
	{
		PlayerPrefsManager.Instance.Muted.Subscribe(muted =>
		{
			AudioListener.volume = muted ? 0f : 1;
		}).AddTo(this);
	}

	private void OnDestroy()
	{
		if (msActive == this) 
		{
			msActive = null;
		}
	}
}
