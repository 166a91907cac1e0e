/*
 * Sound toggle that is visible and clickable only while a game scene exists and the game has not
 * started, and that flips GameSettings.Muted when clicked. Start makes the button non-interactable
 * and picks the sprite from the saved mute state. Update then shows or hides the image every
 * frame, but it changes interactable only when the cached flag differs.
 */
using UnityEngine;
using UnityEngine.UI;

public class SoundBtn : MonoBehaviour {
	private bool mActive;
	public Image mImage;
	private Button mButton;
	private bool mInteractable;

	public Sprite SoundOnBtn;
	public Sprite SoundOffBtn;

	void Start () {
		mButton = GetComponent<Button>();
		if(mButton != null)
		{
			mButton.interactable = false;
			mInteractable = false;
		}
		mActive = !GameSettings.Muted;
		UpdateSprite();
	}

	// Update is called once per frame
	void Update () {
		if(mButton == null || mImage == null)
			return;

		if(GameSceneManager.Active != null && !GameSceneManager.GameStarted)
		{
			mImage.color = new Color (255, 255, 255, 255);
			if(!mInteractable)
			{
				mButton.interactable = true;
				mInteractable = true;
			}

		}
		else
		{
			// Alpha 0 makes the image invisible while the component stays enabled.
			mImage.color = new Color (255, 255, 255, 0);
			if(mInteractable)
			{
				mButton.interactable = false;
				mInteractable = false;
			}
		}
	}

	private void UpdateSprite()
	{
		if(mImage == null)
			return;

		if(mActive) {
			mImage.sprite = SoundOnBtn;
		} else {
			mImage.sprite = SoundOffBtn;
		}
	}

	public void Clicked()
	{
		mActive = !mActive;
		GameSettings.Muted = !mActive;

		//if there is no active audio volume controller then just set the listener volume directly here
		if(AudioVolumeController.Active == null)
			AudioListener.volume = GameSettings.MaxVolume;

		UpdateSprite();
	}
}
