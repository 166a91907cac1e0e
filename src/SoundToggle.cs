/*
 * Keeps the Toggle in step with the Muted preference, with on meaning unmuted. It also writes user
 * changes back to the preference and plays a sound for the new state.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Toggle))]
public class SoundToggle : MonoBehaviour {

    public string soundOnMute;
    public string soundOnUnMute;

    void Start()
    {
        Toggle toggle = GetComponent<Toggle>();

        PlayerPrefsManager.Instance.Muted
            .Subscribe(muted =>
            {
                toggle.isOn = !muted;
            })
            .AddTo(this);

        toggle.onValueChanged.AddListener(isOn =>
        {
            bool muted = PlayerPrefsManager.Instance.Muted.Value;
            // The preference is written only when it disagrees with the toggle, so a change that
            // came from the subscription above is not written back.
            if (muted == isOn)
            {
                PlayerPrefsManager.Instance.Muted.Value = !isOn;
            }

            // The sound is chosen from the preference after the write, not from isOn.
            if (PlayerPrefsManager.Instance.Muted.Value) 
            {
                AudioController.Play(soundOnMute);
            }
            else
            {
                AudioController.Play(soundOnUnMute);
            }
        });
    }
}
