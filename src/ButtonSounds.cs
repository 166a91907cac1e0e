/*
 * Only stores the audio id meant for a button press.
 */
using UnityEngine;

public class ButtonSounds : MonoBehaviour {

	public string pressedAudioId;

}
