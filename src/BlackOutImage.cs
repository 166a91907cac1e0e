/*
 * Fades this object's Image to full opacity over duration seconds of real time. It starts from the
 * reference image's colour and alpha when one is set, and hides that reference image.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class BlackOutImage : MonoBehaviour {

	public Image referenceImage = null;
	public float duration = 0.5f;
	
	private Image mImage = null;
	private float mStartTime = 0f;
	
	void Awake() {
		mImage = GetComponent<Image>();
	}
	
	// Use this for initialization
	void Start () {
		mStartTime = Time.realtimeSinceStartup;

		if(referenceImage != null) {
			mImage.color = referenceImage.color;
			referenceImage.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update () {
		// Real time is used, so the fade runs even with time scale at zero.
		float alpha = (Time.realtimeSinceStartup - mStartTime) / duration;
		
		if(alpha > 1f) {
			alpha = 1f;
		}
		
		Color savColor = mImage.color;
		
		if(referenceImage != null) {
			// With a reference alpha of 0.4, halfway gives 0.7.
			alpha = Mathf.Lerp(referenceImage.color.a, 1f, alpha);
		}
		
		savColor.a = alpha;
		
		mImage.color = savColor;
	}
}
