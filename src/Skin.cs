using UnityEngine;

/// <summary>
/// A look for the world (a season, for example): replacement textures and materials that
/// MaterialSkinner, MaterialSkinnerMultiLayer and TerrainSkinner swap in for the originals of the
/// same name. The skin enabled last is the active one; with none active everything keeps its look.
/// </summary>
[CreateAssetMenu]
public class Skin : ScriptableObject
{
	[SerializeField] Texture[] m_Textures;
	[SerializeField] Material[] m_Materials;

	private static Skin msActive;

	public static Skin Active
	{
		get { return msActive; }
	}

	void OnEnable()
	{
		msActive = this;
	}

	void OnDisable()
	{
		if (msActive == this)
		{
			msActive = null;
		}
	}

	/// <summary>
	/// The active skin's texture named like the original, else the original itself.
	/// </summary>
	public static Texture GetTexture(Texture original)
	{
		if (msActive == null || original == null || msActive.m_Textures == null)
		{
			return original;
		}
		foreach (var texture in msActive.m_Textures)
		{
			if (texture != null && texture.name == original.name)
			{
				return texture;
			}
		}
		return original;
	}

	/// <summary>
	/// Puts the active skin's material named like the renderer's first material in its place.
	/// False when there is none, so the caller swaps the textures instead.
	/// </summary>
	public static bool ReplaceFirstMaterial(Renderer renderer)
	{
		if (msActive == null || msActive.m_Materials == null)
		{
			return false;
		}
		var materials = renderer.sharedMaterials;
		if (materials == null || materials.Length == 0 || materials[0] == null)
		{
			return false;
		}
		foreach (var material in msActive.m_Materials)
		{
			if (material != null && material.name == materials[0].name)
			{
				materials[0] = material;
				renderer.sharedMaterials = materials;
				return true;
			}
		}
		return false;
	}
}
