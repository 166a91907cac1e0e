/*
 * Blinks rawImage by toggling it once interval seconds have passed since startTime. startTime is
 * public, but Start overwrites it with the current time.
 */
using UnityEngine;

public class Funken : MonoBehaviour {
    public UnityEngine.UI.RawImage rawImage;
    public float startTime;
    public float interval = 1.0f;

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
