/*
 * Plays an endless, gapless run of randomly weighted clips by alternating two AudioSources on the
 * audio DSP clock. Each frame Update copies the shared volume to both sources and keeps one
 * follow-up clip scheduled on the idle source, timed to start exactly when the current clip ends.
 * FadeVolumeTo moves that volume from a coroutine, and a fade that reaches zero stops further
 * scheduling.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class MusicLooper : MonoBehaviour {
    [System.Serializable]
    public struct AudioLoopClip {
        public AudioClip clip;
        public float weight;

        /// <summary>
        /// Weight is offset by one and clamped at zero: weight 0 gives 1, weight 2 gives 3, and
        /// weight -1 or lower gives 0.
        /// </summary>
        public float probability {
            get { return Mathf.Max(0, weight + 1f); }
        }
    }

    public List<AudioLoopClip> clips = new List<AudioLoopClip>();

    public bool playOnAwake = true;
    public float volume = 1f;

    private AudioSource[] sources;
    private bool isPlaying;

    private double activeStartTime;
    private double nextStartTime;

    private int activeSource = -1;
    private int activeClip = -1;
    private int nextSource = -1;
    private int nextClip = -1;

    private float fadeStartVolume;
    private float fadeTargetVolume;
    private float fadeStartTime;
    private float fadeTargetTime;

    private AudioSource AddAudioSource () {
        var source = gameObject.AddComponent<AudioSource> ();
        source.playOnAwake = false;
        source.volume = volume;
        // Setting both rolloff distances to the maximum keeps the music at full volume wherever
        // the listener is relative to this object.
        source.minDistance = float.MaxValue;
        source.maxDistance = float.MaxValue;

        return source;
    }

    void Awake () {
        sources = new AudioSource[2];
        sources[0] = AddAudioSource ();
        sources[1] = AddAudioSource ();
    }

    void Start () {
        if (playOnAwake) {
            Play ();
        }
    }

    public void Play () {
        isPlaying = true;
    }

    private int ChooseNextClip () {
        if (clips.Count == 0) {
            return -1;
        }

        float fullProb = 0;
        for (int i = 0; i < clips.Count; ++i) {
            fullProb += clips[i].probability;
        }

        if (fullProb <= 0) {
            return -1;
        }

        // With probabilities 1 and 3 the total is 4, so a roll of 0.5 lands in clip 0's range of 0
        // to 1, while a roll of 2 passes it and falls to the final clip, which takes every roll
        // left over.
        float roll = Random.Range (0, fullProb);

        float rangeStart = 0;
        for (int i = 0; i < clips.Count - 1; ++i) {
            float rangeEnd = rangeStart + clips[i].probability;

            if (rangeStart <= roll && rangeEnd >= roll) {
                return i;
            }

            rangeStart = rangeEnd;
        }

        return clips.Count - 1;
    }

    public void FadeVolumeTo (float toVolume, float duration) {
        if (duration < 0f) {
            duration = 0f;
        }

        fadeStartVolume = volume;
        fadeStartTime = Time.time;
        fadeTargetTime = fadeStartTime + duration;
        fadeTargetVolume = toVolume;
        StartCoroutine (UpdateVolume ());
    }

    IEnumerator UpdateVolume () {
        // The second condition makes a zero duration skip the loop and set the target at once.
        // Overlapping fades share these fields, so the latest call decides the target.
        while (Time.time < fadeTargetTime && fadeTargetTime > fadeStartTime) {
            float t = (Time.time - fadeStartTime) / (fadeTargetTime - fadeStartTime);
            volume = Mathf.Lerp (fadeStartVolume, fadeTargetVolume, t);
            yield return null;
        }

        volume = fadeTargetVolume;

        if (fadeTargetVolume == 0f) {
            isPlaying = false;
        }
    }

    private void Update () {
        if (!isPlaying) {
            return;
        }

        for (int i = 0; i < sources.Length; ++i) {
            sources[i].volume = volume;
        }

        if (activeSource == -1) {
            activeSource = 0;

            activeClip = ChooseNextClip ();

            activeStartTime = AudioSettings.dspTime;
            var clip = clips[activeClip].clip;
            sources[activeSource].clip = clip;
            sources[activeSource].PlayScheduled (activeStartTime);
            nextStartTime = activeStartTime + clip.length;
        } else if (AudioSettings.dspTime > nextStartTime) {
            activeStartTime = nextStartTime;
            activeClip = nextClip;
            activeSource = nextSource;
            nextSource = -1;
            nextStartTime = activeStartTime + clips[activeClip].clip.length;
        }

        if (nextSource == -1) {
            nextClip = ChooseNextClip ();
            nextSource = (activeSource + 1) % sources.Length;
            var clip = clips[nextClip].clip;
            sources[nextSource].clip = clip;
            sources[nextSource].PlayScheduled (nextStartTime);
        }
    }
}
