/*
 * Inspector settings only: a camera, a flag and two sizes, with no behaviour.
 */
using UnityEngine;

public class SplashFrameExtractor : MonoBehaviour {
    public Camera renderCamera;
    public bool active = false;
    public int referenceSize = 800;
    public int textureResolution = 512;
}
