using UnityEngine;
using Com.Zenmetor.GCT;

public class ButtonSounds : MonoBehaviour {

	/// <summary>
	/// Audio identifier for the press sound, only stored here.
	/// </summary>
	public string pressedAudioId;

}
