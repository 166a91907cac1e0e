/*
 * Draws a car-material slot. For each shown car material it sets the swatch colours and darkened
 * backgrounds and toggles the lock overlay, and it scales the slot up while it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(UnlockPanelItem))]
public class UnlockPanelItemMaterial : MonoBehaviour {
	
	public Image primaryImage;
	public Image secondaryImage;
	public Image primaryBackground;
	public Image secondaryBackground;
	[Range(0f,1f)]
	public float backgroundAlpha;
	public GameObject locked;
	
	void Start () 
	{
		var unlockPanelItem = GetComponent<UnlockPanelItem>();
		// Items that are not car materials, null included, are dropped, so the slot keeps its
		// previous look.
		var material = unlockPanelItem.item
			.Select(mat => mat as UnlockableCarInfo.CarMaterial)
				.Where(mat => mat != null);
		
		// Switch keeps only the latest material's unlock stream, so an earlier material cannot
		// flip the overlay.
		material.Select(mat => mat.OnceUnlocked())
		        .Switch()
				.Subscribe(unlocked => {
					locked.SetActive(!unlocked);
				}).AddTo(this);
		
		material.Subscribe(mat => {
			primaryImage.color = mat.material.primaryColor;
			secondaryImage.color = mat.material.secondaryColor;
			// backgroundAlpha blends toward black: 0 keeps the colour, 0.5 halves it and 1 gives
			// black.
			primaryBackground.color = Color.Lerp(mat.material.primaryColor, Color.black, backgroundAlpha);
			secondaryBackground.color = Color.Lerp(mat.material.secondaryColor, Color.black, backgroundAlpha);
		}).AddTo(this);
		
		unlockPanelItem.selected.Subscribe(selected => {
			transform.localScale =  !selected ? new Vector3(0.9f, 0.9f, 1f) : new Vector3(1.2f, 1.2f, 1f);
		}).AddTo(this);
	}
}
