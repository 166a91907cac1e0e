/*
 * Store item whose meshes object starts hidden and is shown or hidden on request, ignoring a null
 * meshes. Consume only clears GameScene.MayShowInterstitial.
 */
using UnityEngine;

public class StoreItem : MonoBehaviour {
	public string itemId = null;
	public GameObject meshes;
	public bool consumable = true;
	
	// Use this for initialization
	void Start () {
		HideMeshes();
	}

	public void Consume()
	{
		GameScene.MayShowInterstitial = false;
	}

	public void ShowMeshes()
	{
		if(meshes != null)
		{
			meshes.SetActive(true);
		}
	}

	public void HideMeshes()
	{
		if(meshes != null)
		{
			meshes.SetActive(false);
		}
	}
}
