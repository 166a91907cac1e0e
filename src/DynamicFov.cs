/*
 * Each late update, sets the field of view of the cameras found at Start on this object and its
 * children (inactive ones included), blending a default and a scaled angle by alpha.
 */
using UnityEngine;

public class DynamicFov : MonoBehaviour {
    private Camera[] mCameras;
    public float alpha;
    public bool forceDefault;

    [SerializeField]
    private float m_DefaultFov = 60.0f;

    [SerializeField]
    private float m_ScaledFov = 70;

    void Start() {
        mCameras = GetComponentsInChildren<Camera>(true);
    }

    private void LateUpdate() {
        if (mCameras == null) {
            return;
        }
        // Alpha is clamped to 0..1, so with the defaults 60 and 70 an alpha of 0.5 gives 65, and
        // an alpha of 2 gives 70.
        float fov = forceDefault ? m_DefaultFov : Mathf.Lerp(m_DefaultFov, m_ScaledFov, Mathf.Clamp01(alpha));
        for (int i = 0; i < mCameras.Length; ++i) {
            // Skips cameras destroyed since Start.
            if (mCameras[i] == null) {
                continue;
            }
            mCameras[i].fieldOfView = fov;
        }
    }
}
