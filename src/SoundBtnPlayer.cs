using UnityEngine;

/// <summary>
/// Toggles the truck music on the player car; also reacts to controller Action1, and to Action3 on
/// TV.
/// </summary>
public class SoundBtnPlayer : MonoBehaviour {
	private bool mActive;
	public UnityEngine.UI.Image mImage;
	private IceTruck mIceTruck;

	public Sprite SoundOnBtn;
	public Sprite SoundOffBtn;

	// Use this for initialization
	void Start () {
		mActive = !GameSettings.IceMuted;
		UpdateSprite();

		if(PlayerCar.active != null)
			mIceTruck = PlayerCar.active.GetComponent(typeof(IceTruck)) as IceTruck;
	}

	// Update is called once per frame
	void Update () {
		// PlayerCar.active may not exist at Start, so the lookup is retried each frame until it
		// succeeds.
		if(mIceTruck == null && PlayerCar.active != null)
			mIceTruck = PlayerCar.active.GetComponent(typeof(IceTruck)) as IceTruck;

		if (InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action1).WasPressed ||
			(InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.Action3).WasPressed && GamePlatform.IsTV)
		) {
			Clicked ();
		}

		// Volume is reapplied every frame, so anything else changing the music volume is
		// overwritten here; without an ice truck there is no music to set.
		if(mIceTruck == null)
			return;
		if(mActive) {
			mIceTruck.music.volume = 0.5f;
		} else {
			mIceTruck.music.volume = 0;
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
		// IceMuted is stored inverted, as in SoundBtn.
		GameSettings.IceMuted = !mActive;

		//if there is no active audio volume controller then just set the listener volume directly here
		if(AudioVolumeController.Active == null)
			AudioListener.volume = GameSettings.MaxVolume;

		UpdateSprite();
	}
}
