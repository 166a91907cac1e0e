/*
 * Survives scene loads and, each frame, forces the LOD bias and main camera occlusion culling to
 * the inspector values when their overwrite flags are set.
 */
using UnityEngine;

public class DebugControl : MonoBehaviour {
	public bool overwriteLodBias;
	public bool overwriteOcclusionCulling;
	public bool useOcclusionCulling;
	public float lodBias = 1;

	// Use this for initialization
	void Awake () {
		DontDestroyOnLoad (this);
	}
	
	// Update is called once per frame
	void Update () {
		if(overwriteLodBias) {
			QualitySettings.lodBias = lodBias;
        }
        if(overwriteOcclusionCulling && GameCamera.mainCamera != null) {
			GameCamera.mainCamera.useOcclusionCulling = useOcclusionCulling;
		}
	}
}
