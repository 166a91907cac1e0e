/*
 * Applies the active Skin to this renderer at Start and again on each later enable. If
 * Skin.ReplaceFirstMaterial returns false, it swaps the main texture of the first material, or of
 * every material.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class MaterialSkinner : MonoBehaviour
{
	private Skin	lastSkin = null;
	private bool	mStarted = false;
	public bool		replaceAllMaterials = false;

	void UpdateSkin()
	{
		// Skips the work when the active skin is the one already applied here.
		if (lastSkin == Skin.Active)
			return;

		Renderer	r = GetComponent<Renderer>();

		if (!Skin.ReplaceFirstMaterial(r))
		{
			if (!replaceAllMaterials)
			{
				Material	mat = r.material;
				mat.mainTexture = Skin.GetTexture(mat.mainTexture);
			}
			else
			{
				Material[]	materials = r.materials;
				foreach (Material mat in materials)
					mat.mainTexture = Skin.GetTexture(mat.mainTexture);
			}
		}

		lastSkin = Skin.Active;
	}

	// Use this for initialization
	void Start()
	{
		mStarted = true;
		UpdateSkin();
	}

	/// <summary>
	/// OnEnable runs before the first Start, so mStarted leaves the first apply to Start.
	/// </summary>
	void OnEnable()
	{
		if (mStarted)
			UpdateSkin();
	}
}
