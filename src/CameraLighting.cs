/*
 * Lets one camera render with its own flat ambient colour and light intensity. Ambient settings
 * are swapped in just before this camera renders and restored right after. The light's intensity
 * is set in LateUpdate and put back to the value saved at Start once rendering ends.
 */
using UnityEngine;
using UnityEngine.Rendering;

[RequireComponent (typeof(Camera))]
public class CameraLighting : MonoBehaviour {
	
	public bool 			overwriteAmbient = false;
	public bool 			overwriteLight = false;
	public Color			ambientColor = Color.black;
	
	[Range(0, 1)]
	public float			intensity = .5f;
		
	public Light			light;
	
	private Color			mSavedAmbientColor;
	private AmbientMode		mSavedAmbientMode;
	private float 			mSavedIntensity;
	
	void Start() {
		if(light != null) {
			mSavedIntensity = light.intensity;
		}
	}
	
	void LateUpdate() {
		if(light != null) {
			light.intensity = (overwriteLight ? intensity : mSavedIntensity);
		}
	}
	
	void OnPreRender() {
		if(overwriteAmbient) {
			// Saved each frame so other cameras render with the scene's own ambient settings.
			mSavedAmbientMode = RenderSettings.ambientMode;
			mSavedAmbientColor = RenderSettings.ambientSkyColor;
			
			RenderSettings.ambientMode = AmbientMode.Flat;
			RenderSettings.ambientSkyColor = ambientColor;
		}
	}
	
	void OnPostRender() {
		if(overwriteLight && light != null) {
			light.intensity = mSavedIntensity;
		}

		if(overwriteAmbient) {
			RenderSettings.ambientMode = mSavedAmbientMode;
			RenderSettings.ambientSkyColor = mSavedAmbientColor;
		}
	}
}
