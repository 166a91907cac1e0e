/*
 * At Start, replaces each named texture property of this renderer's material with the texture
 * Skin.GetTexture returns, and skips empty slots.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class MaterialSkinnerMultiLayer : MonoBehaviour
{
	public string[]	layerNames;

	// Use this for initialization
	void Start()
	{
		if (layerNames == null)
			return;

		Material	mat = GetComponent<Renderer>().material;

		for (int i = 0; i < layerNames.Length; i++)
		{
			Texture	tex = mat.GetTexture(layerNames[i]);
			if (tex != null)
				mat.SetTexture(layerNames[i], Skin.GetTexture(tex));
		}
	}
}
