/*
 * Plays a sound when an animator state is entered. A ButtonSounds component on the animator's
 * object replaces the serialized ID with its pressed sound, and an empty ID plays nothing.
 */
using UnityEngine;

public class PlayAudioOnEnter : StateMachineBehaviour
{
    [SerializeField]
    private string m_AudioId;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        var audioId = m_AudioId;

        var buttonAudio = animator.GetComponent<ButtonSounds>();
        if (buttonAudio != null)
        {
            audioId = buttonAudio.pressedAudioId;
        }

        if (!string.IsNullOrEmpty(audioId))
        {
            Debug.Log("Playing audio on enter: " + audioId);
            AudioController.Play(audioId);
        }
    }
}
