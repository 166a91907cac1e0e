/*
 * Holds inspector settings: a root object, output size and path prefix.
 */
using UnityEngine;

public class TextureRendererEditor : MonoBehaviour {

    public GameObject objects;
    public int width = 512;
    public int height = 512;
    public string pathPrefix = "/Atlases/Source/Renderings/";
    protected bool enableGUI = true;

}
