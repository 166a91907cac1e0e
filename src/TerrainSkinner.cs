/*
 * Replaces the textures named in layerNames on every renderer below this object, inactive ones
 * included, with the result of Skin.GetTexture. A null layerNames does nothing.
 */
using UnityEngine;

public class TerrainSkinner : MonoBehaviour {

	public string[]			layerNames;

	public void SkinTerrain() {

		if( layerNames == null )
		{
			return;
		}


		Renderer[]				renderers = this.gameObject.GetComponentsInChildren<Renderer>(true);

		foreach(var r in renderers)
		{
			// Reading material gives each renderer its own material instance, so shared materials
			// stay unchanged.
			Material			material = r.material;
			
			for( int i = 0; i < layerNames.Length; ++i )
			{
				Texture			texture = material.GetTexture(layerNames[i]);
			
				if( texture != null )
					material.SetTexture(layerNames[i], Skin.GetTexture(texture));
			}
		}
	}
}
