/*
 * Groups mesh renderer material slots into named layers so that one material can be swapped into
 * all of a layer's slots at once. Each layer keeps a per-mesh cache of material arrays, filled
 * from the renderers in Awake. Material changes then edit the cached array and assign it back to
 * its renderer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class MaterialLayers : MonoBehaviour
{
	[Serializable]
	public class Layer
	{
		public string								name;
		public List<UnityEngine.Material>			materials = new List<UnityEngine.Material>();
		public List<MeshLink>						meshes = new List<MeshLink>();

		[NonSerialized]
		private UnityEngine.Material[][]			mMaterialsCache = null;

		public Layer(string name, IEnumerable<UnityEngine.Material> materials = null, IEnumerable<MeshLink> meshes = null)
		{
			this.name = name;
			if(materials != null) this.materials.AddRange(materials);
			if(meshes != null) this.meshes.AddRange(meshes);
		}

		public void PrepareCache(bool fillMaterials = false)
		{
			// The cache is rebuilt when it is missing or when meshes were added or removed since
			// it was built. A rebuild drops any filled arrays.
			if(mMaterialsCache == null || meshes.Count != mMaterialsCache.Length)
			{
				mMaterialsCache = new UnityEngine.Material[meshes.Count][];
				if(fillMaterials)
				{
					for(int i = 0; i < mMaterialsCache.Length; ++i) mMaterialsCache[i] = meshes[i].meshRenderer.sharedMaterials;
				}
			}
		}

		public void ApplyMaterial(int matIndex)
		{
			ApplyMaterial(materials[matIndex]);
		}

		public void ApplyMaterial(UnityEngine.Material material)
		{
			// Without a fill, cache entries stay null, and the renderer's current materials are
			// read in their place.
			PrepareCache(false);

			for(int i = 0, n = meshes.Count; i < n; ++i)
			{
				var link = meshes[i];
				var target = link.meshRenderer;
				
				if(target)
				{
					var mats = mMaterialsCache[i];
					if(mats == null) mats = target.sharedMaterials;
					// materialIndex must be within that renderer's material count. Assigning the
					// array back is what updates the renderer.
					mats[link.materialIndex] = material;
					target.sharedMaterials = mats;
				}
			}
		}
	}

	[Serializable]
	public struct MeshLink
	{
		public			MeshRenderer		meshRenderer;
		public			int					materialIndex;

		public MeshLink(MeshRenderer meshRenderer, int materialIndex)
		{
			this.meshRenderer = meshRenderer;
			this.materialIndex = materialIndex;
		}

		/// <summary>
		/// A bare renderer converts to a link to its first material slot.
		/// </summary>
		public static implicit operator MeshLink(MeshRenderer meshRenderer)
		{
			return new MeshLink(meshRenderer, 0);
		}
	}

	[SerializeField]
	private List<Layer>					m_Layers = new List<Layer>();

	private void Awake()
	{
		for(int i = 0; i < m_Layers.Count; i++)
		{
			m_Layers[i].PrepareCache(true);
		}
	}

	public int AddLayer(Layer layer)
	{
		// The index is taken before the add, so it is the new layer's position: adding to 2 layers
		// returns 2.
		int idx = m_Layers.Count;
		m_Layers.Add(layer);
		return idx;
	}

	public int AddLayer(string name, IEnumerable<UnityEngine.Material> materials = null, IEnumerable<MeshLink> meshes = null)
	{
		return this.AddLayer(new Layer(name, materials, meshes));
	}
	
	public Layer GetLayer(int layerIdx)
	{
		// An index outside 0 to Count-1 returns null instead of throwing.
		if(layerIdx >= 0 && layerIdx < m_Layers.Count)
		{
			return m_Layers[layerIdx];
		}
		
		return null;
	}
	
	public void Clear()
	{
		m_Layers.Clear();
	}
	
	public void RandomizeMaterial()
	{
		for(int i = 0; i < m_Layers.Count; ++i)
		{
			var layer = m_Layers[i];
			if(layer == null || layer.materials.Count == 0) continue;
			
			// The integer Range excludes its upper bound. With 3 materials, idx is 0, 1 or 2.
			int idx = UnityEngine.Random.Range(0, layer.materials.Count);
			layer.ApplyMaterial(idx);
		}
	}

	public void ApplyMaterialToLayer(string layerName, UnityEngine.Material material)
	{
		// A null material is ignored. Otherwise every layer whose name matches is updated, not
		// just the first one.
		if(material == null) return;

		for(int i = 0; i < m_Layers.Count; ++i)
		{
			var layer = m_Layers[i];
			if(layer == null) continue;

			if(layer.name == layerName)
			{
				layer.ApplyMaterial(material);
			}
		}
	}
}
