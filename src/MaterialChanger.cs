/*
 * Puts one material from a list onto this object's renderer, chosen by index, by name, at random
 * or by stepping with wrap-around. The names and materials lists are parallel and share each
 * index.
 */
using UnityEngine;
using System.Collections.Generic;

public class MaterialChanger : MonoBehaviour
{
	private int	mCurMaterial;
	public List<string>	materialNames = new List<string>();
	public List<Material>	materials = new List<Material>();

	public int MaterialIndex
	{
		get { return mCurMaterial; }
		set
		{
			// An out-of-range value marks no selection (-1) and leaves the renderer's material
			// unchanged.
			if ((value >= 0) && (value < materials.Count))
			{
				mCurMaterial = value;
				gameObject.GetComponent<Renderer>().material = materials[value];
			}
			else
				mCurMaterial = -1;
		}
	}

	public string MaterialName
	{
		get
		{
			// Returns null when nothing is selected or when the names list is shorter than the
			// materials list.
			if ((mCurMaterial < 0) || (mCurMaterial >= materialNames.Count))
				return null;

			return materialNames[mCurMaterial];
		}
	}

	public void ChangeMaterial(string name)
	{
		if (gameObject.GetComponent<Renderer>() == null)
			return;

		int	index = materialNames.IndexOf(name);
		if (index != -1)
			MaterialIndex = index;
	}

	public void RandomizeMaterial()
	{
		if ((gameObject.GetComponent<Renderer>() == null) || (materials.Count == 0))
			return;

		MaterialIndex = Random.Range(0, materials.Count);
	}

	public void StepMaterial(int rel)
	{
		int	matCount = materials.Count;
		if (matCount == 0)
			return;

		// The double modulo keeps negative steps in range. For example, current 0, rel -1 and
		// three materials gives (-1 % 3 + 3) % 3 = 2, which is the last material.
		MaterialIndex = (((mCurMaterial + rel) % matCount) + matCount) % matCount;
	}
}
