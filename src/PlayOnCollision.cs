/*
 * Plays a sound once when a collider with a rigidbody and the given tag hits this object, through
 * AudioController when an audio id is set or through the local AudioSource otherwise; OnSpawned,
 * broadcast by the object pool, rearms it.
 */
using UnityEngine;

public class PlayOnCollision : MonoBehaviour {
    public string withTag;
    public string audioId;

    private bool mPlayed = false;

    void OnSpawned () {
        mPlayed = false;
    }
	
	void OnCollisionEnter (Collision collision) {
        if (mPlayed) {
            return;
        }

        // Hit by another object?
        if (collision.rigidbody != null) {
            if (collision.gameObject.CompareTag (withTag)) {
                if (!string.IsNullOrEmpty (audioId)) {
                    AudioController.Play (audioId, transform.position, null);
                } else {
                    GetComponent<AudioSource> ().Play ();
                }
                mPlayed = true; // make it only play once
            }
        }
	}
}
