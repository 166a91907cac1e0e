/*
 * Toggles rawImage each time interval seconds of game time pass and then restarts its timer, so a
 * full on/off cycle takes twice interval.
 */
using UnityEngine;

public class CopLight : MonoBehaviour {
    public UnityEngine.UI.RawImage rawImage;
    public float interval = 1.0f;

    float startTime;

    void Start()
    {
        startTime = Time.time;
    }

	// Update is called once per frame
	void Update () {
        if(startTime + interval <= Time.time) {
            if(rawImage.enabled)
                rawImage.enabled = false;
            else
                rawImage.enabled = true;

            startTime = Time.time;
        }
	}
}
