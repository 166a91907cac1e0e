/*
 * On start it switches to the menu mixer snapshot at once. Once a ScreenManager is active, it
 * opens the panel named in initiallyOpen, or the main menu if none is set.
 */
using UnityEngine;
using UniRx;
using Solvaro;
using UnityEngine.Audio;

[RequireComponent(typeof(Solvaro.SceneManager))]
public class MenuSceneManager : MonoBehaviour
{
    public AudioMixerSnapshot menuMixer;
    
    public string mainMenuScreen = "MainMenu";

    /// <summary>
    /// A one-shot request: it is cleared after being opened, so the next Start falls back to
    /// mainMenuScreen.
    /// </summary>
    public static string initiallyOpen = null;

	// Use this for initialization
	void Start ()
    {
        if (menuMixer != null) menuMixer.TransitionTo(0);

        ScreenManager.OnceActive.Subscribe(screenManager =>
        {
            if(!string.IsNullOrEmpty(initiallyOpen))
            {
                screenManager.OpenPanel(initiallyOpen);
                initiallyOpen = null;
            }
            else
            {
                screenManager.OpenPanel(mainMenuScreen);
            }
        }).AddTo(this);
    }
}
