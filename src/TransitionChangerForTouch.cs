using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class TransitionChangerForTouch : MonoBehaviour {

	//To be attached to OTT buttons that have highlight transitions. Allows us to manually trigger animation state machine

	public bool isAchBtn = false;
	
	void Start () {

	}
	/// <summary>
	/// On TV, a button that is already selected when enabled gets no selection event, so the
	/// Highlighted trigger is fired by hand.
	/// </summary>
	void OnEnable () {
	
		//If we're OTT just using highlight
		if( GamePlatform.IsTV )
		{
			if( EventSystem.current != null && EventSystem.current.currentSelectedGameObject == this.gameObject )
			{
				Animator anim = this.GetComponent<Animator>();
				//If we're highlighted, when we enable set ourselves to highlighted. 
				//eg: TimeScale achievement btn starts highlighted in OTT, but TS button starts off screen and thus not triggering selection
				if( anim != null )
					anim.SetTrigger("Highlighted");
			}
		}
	}

	void OnDisable()
	{

	}
}
