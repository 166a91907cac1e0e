/*
 * Draws a wheel slot from the wheel prefab found by the item's key, setting the lock overlay, the
 * icon and the selection scale.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(UnlockPanelItem))]
public class UnlockPanelItemWheel : MonoBehaviour {

	public Image icon;
	public GameObject locked;

	void Start () 
	{
		var unlockPanelItem = GetComponent<UnlockPanelItem>();
		// Null items and null lookups are filtered out, so the slot keeps its last icon and lock
		// state.
		var wheelPrefabs = unlockPanelItem.item
			.Select(item => 
				item != null ? SingletonDataObject<GameDataManager>.Active.Wheels.GetObject(item.key) : null
			)
			.Where(prefab => prefab != null);
		
		// Switch keeps only the current wheel's unlock stream.
		wheelPrefabs.Select(wheelPrefab => wheelPrefab.info.OnceUnlocked())
		        .Switch()
				.Subscribe(unlocked => {
					locked.SetActive(!unlocked);
				}).AddTo(this);
		
		wheelPrefabs.Subscribe(wheelPrefab => {
			if (wheelPrefab != null) {
				icon.sprite = wheelPrefab.icon;
			}
		}).AddTo(this);
		
		// Selected slots scale to 1.2 and the others to 0.9.
		unlockPanelItem.selected.Subscribe(selected => {
			transform.localScale =  !selected ? new Vector3(0.9f, 0.9f, 1f) : new Vector3(1.2f, 1.2f, 1f);
		}).AddTo(this);
	}
}
