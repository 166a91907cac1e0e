using UnityEngine;
using UniRx;

/// <summary>
/// Persistent host of the settings as reactive properties for the UI. Muted starts from
/// GameSettings.Muted, and its changes are stored there.
/// </summary>
public class PlayerPrefsManager : MonoBehaviour
{
	private static PlayerPrefsManager msInstance;

	private ReactiveProperty<bool> mMuted;

	/// <summary>
	/// Created with its own persistent GameObject on first access when the scene has none.
	/// </summary>
	public static PlayerPrefsManager Instance
	{
		get
		{
			if (msInstance == null)
			{
				var obj = new GameObject("PlayerPrefsManager");
				DontDestroyOnLoad(obj);
				msInstance = obj.AddComponent<PlayerPrefsManager>();
			}
			return msInstance;
		}
	}

	public ReactiveProperty<bool> Muted
	{
		get
		{
			if (mMuted == null)
			{
				mMuted = new ReactiveProperty<bool>(GameSettings.Muted);
				mMuted.SkipLatestValueOnSubscribe().Subscribe(muted => GameSettings.Muted = muted).AddTo(this);
			}
			return mMuted;
		}
	}

	void Awake()
	{
		if (msInstance == null)
		{
			msInstance = this;
		}
	}

	void OnDestroy()
	{
		if (msInstance == this)
		{
			msInstance = null;
		}
	}
}
