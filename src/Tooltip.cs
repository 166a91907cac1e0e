/*
 * Keeps one tooltip panel reachable through the static Instance. Setting tooltip stores the text,
 * copies it to the Text component and shows the panel only for non-empty text. Update hides the
 * text unless MainMenu.Instance exists and the active car has an Autobahn. The lane-switch arrow
 * is driven through its Animator.
 */
using UnityEngine;
using UnityEngine.UI;

public class Tooltip : MonoBehaviour {

	public static Tooltip Instance;

	private string	mTooltip;
	public Text		tooltiptext;

	public Image	switchLaneArrow;

	private float mTooltipTime = 8.0f;

	public string	tooltip
	{
		get { return mTooltip; }
		set
		{
			mTooltip = value;
			
			if( this.tooltiptext != null )
				this.tooltiptext.text = this.mTooltip;
			
			// A null or empty string deactivates the whole object, which also stops Update until
			// text is set again.
			this.gameObject.SetActive( (mTooltip != null) && (mTooltip.Length > 0) );
		}
	}

	private void Awake() 
	{
		Instance = this;
		this.tooltip = null;

		if (this.switchLaneArrow != null)
			this.switchLaneArrow.gameObject.SetActive (false);
	}
	private void OnDestroy()
	{
		// Clears Instance only if it still points here, so a newer tooltip's registration
		// survives.
		if ( Instance == this )
			Instance = null;
	}
	public static void DestroyTooltip() 
	{ 
		if( (Instance != null) && (Instance.tooltiptext != null) )
			GameObject.Destroy( Instance.tooltiptext.gameObject ); 
	}
	public void HideTooltiparrow()
	{
		if (switchLaneArrow == null) return;
		Animator anim = this.switchLaneArrow.gameObject.GetComponent<Animator>();
		if (anim != null) anim.SetBool ("TutRunning", false);
		this.switchLaneArrow.gameObject.SetActive (false);
		if (anim != null) anim.enabled = false;
	}

	public void SwitchDirection()
	{
		if (switchLaneArrow == null) return;
		Animator anim = this.switchLaneArrow.gameObject.GetComponent<Animator>();
		if (anim != null) anim.SetTrigger("SwitchSides");
	}
		
	void Update() {
		if( this.tooltiptext != null )
			this.tooltiptext.enabled = (mTooltip != null) && (mTooltip.Length > 0)
									&& (MainMenu.Instance != null)
									&& (PlayerCar.active.car.Autobahn != null);
	}
}
