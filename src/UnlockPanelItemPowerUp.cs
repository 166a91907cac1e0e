/*
 * Draws a power-up slot by looking up the shown item's key in the game data. It sets the icon and
 * lock overlay and scales the slot up while it is selected.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(UnlockPanelItem))]
public class UnlockPanelItemPowerUp : MonoBehaviour {

	public Image icon;
	public GameObject locked;

	public Sprite emptyIcon;

	void Start () 
	{
		var unlockPanelItem = GetComponent<UnlockPanelItem>();
		var powerUpInfo = unlockPanelItem.item
			.Select(item => 
				item != null ? SingletonDataObject<GameDataManager>.Active.PowerUps.FindObject(item.key) : null
			);
		
		// A null lookup counts as unlocked and hides the overlay. Switch drops the previous
		// power-up's stream.
		powerUpInfo.Select(powerup => {
			if (powerup != null) {
				return powerup.OnceUnlocked();
			} else {
				return Observable.Return(true);
			}
		})
		        .Switch()
				.Subscribe(unlocked => {
					locked.SetActive(!unlocked);
				}).AddTo(this);
		
		powerUpInfo.Subscribe(powerup => {
			// The Empty power-up and null lookups both show emptyIcon.
			if (powerup != null && powerup != PowerUpInfo.Empty) {
				icon.sprite = powerup.icon;
			} else {
				icon.sprite = emptyIcon;
			}
		}).AddTo(this);
		
		unlockPanelItem.selected.Subscribe(selected => {
			transform.localScale =  !selected ? new Vector3(0.9f, 0.9f, 1f) : new Vector3(1.2f, 1.2f, 1f);
		}).AddTo(this);
	}
}
