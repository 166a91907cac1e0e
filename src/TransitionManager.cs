/*
 * Persistent singleton that starts a screen transition. The first instance survives scene loads
 * and later instances destroy themselves. StartTransition wires a fade-to-black callback and then
 * activates the Transition object.
 */
using UnityEngine;

public class TransitionManager : MonoBehaviour {

	protected static TransitionManager msInstance;

	[SerializeField]
	Transition m_Transition;
	
	// Use this for initialization
	void Awake () {
		if(msInstance != null)
		{
			Destroy(gameObject);
			return;
		}
		
		msInstance = this;
		DontDestroyOnLoad(this);
	}
	
	void Start () {
	
	}
	
	void OnDestroy() {
		if(msInstance == this) {
			msInstance = null;
		}
	}

	void DoStartTransition(System.Action<Transition> onFadeOutToBlack, bool skipToBlack)
	{
		// Rejects a second start while the transition object is still active, so a running
		// transition keeps its callback.
		if (m_Transition.gameObject.activeInHierarchy) {
			Debug.LogError ("Transition already active!");
			return;
		}

		m_Transition.onFadeToBlack = () => {
			onFadeOutToBlack?.Invoke (m_Transition);
		};

		m_Transition.SetSkipToBlack (skipToBlack);
		m_Transition.gameObject.SetActive (true);
	}

	public static void StartTransition(System.Action<Transition> onFadeOutToBlack, bool skipToBlack = false)
	{
		if (msInstance != null) {
			msInstance.DoStartTransition (onFadeOutToBlack, skipToBlack);
		} else if(onFadeOutToBlack != null) {
			Debug.Log("[TransitionManager] TransitionManager instance not set");
			// With no manager, the callback runs at once with a null Transition, so callers must
			// handle null.
			onFadeOutToBlack(null);
		}
	}

    
	public static TransitionManager Instance
	{
		get
		{
			return msInstance;
		}
	}
}
