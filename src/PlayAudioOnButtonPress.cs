/*
 * Plays the audioID sound through AudioController each time the required Button on this object is
 * clicked.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Button))]
public class PlayAudioOnButtonPress : MonoBehaviour
{
    public string audioID;

    public void Awake()
    {
        Button button = this.GetComponent<Button>();
        button.onClick.AddListener(this.PlayAudio);
    }

    void PlayAudio()
    {
        AudioController.Play(audioID);
    }
}
