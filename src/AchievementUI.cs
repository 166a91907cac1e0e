/*
 * Builds the achievement list when the screen wakes. It adds earned achievements first, then
 * visible ones not yet earned, then hidden ones, each as a prefab row parented under this object.
 * Every row is filled in through AchievementUIElement and given this component plus the shared
 * panel and selection rememberers, so a row can scroll the list and record focus. The row buttons
 * are collected in creation order and chained for keyboard and controller navigation between
 * AchButton and BackButton.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class AchievementUI : MonoBehaviour {
	public	GameObject	AchievementUnLockedPrefab;
	public	GameObject	AchievementLockedPrefab;
	public	Button 		BackButton;
	public	Button		AchButton;
	public	Camera		UICam;
	public	Scrollbar	scrollBar;
	/// <summary>
	/// Set in Awake to the number of row buttons; a selected row moves the scrollbar by a share of
	/// 1/numElements.
	/// </summary>
	public	int			numElements;
	public	RectTransform	panelTop;

	public	SelectionRememberer			remembererBottom;
	public	SelectionRememberer			remembererTop;
	public	SelectionRememberer			remembererTop2;
	
	List<string>	earned;
	List<string>	names;
	List<string>	hidden;
	List<string>	all;

	/// <summary>
	/// Row buttons in the order the rows were added, which the navigation chain follows.
	/// </summary>
	List<Button>	btns;

	/// <summary>
	/// Values put into localized descriptions through string.Format, keyed by achievement id and
	/// passed as alternating key and value arguments. An id missing here gets its description text
	/// unformatted.
	/// </summary>
	private static readonly Dictionary<string, object> variables = Utils.CreateDictionary(
		"Vandal1",
		AchievementConstants.Vandal1,
		"Vandal2",
		AchievementConstants.Vandal2,
		"Vandal3",
		AchievementConstants.Vandal3,
		"Vandal4",
		AchievementConstants.Vandal4,
		"Vandal5",
		AchievementConstants.Vandal5,
		"CrashMaster1",
		AchievementConstants.CrashMaster1,
		"CrashMaster2",
		AchievementConstants.CrashMaster2,
		"CrashMaster3",
		AchievementConstants.CrashMaster3,
		"CrashMaster4",
		AchievementConstants.CrashMaster4,
		"CrashMaster5",
		AchievementConstants.CrashMaster5,
		"SmashUp1",
		AchievementConstants.SmashUp1,
		"SmashUp2",
		AchievementConstants.SmashUp2,
		"SmashUp3",
		AchievementConstants.SmashUp3,
		"SmashUp4",
		AchievementConstants.SmashUp4,
		"SmashUp5",
		AchievementConstants.SmashUp5,
		"IceCream1",
		AchievementConstants.IceCones1,
		"IceCream2",
		AchievementConstants.IceCones2,
		"IceCream3",
		AchievementConstants.IceCones3,
		"JollyJumper1",
		AchievementConstants.JollyJumper1,
		"JollyJumper2",
		AchievementConstants.JollyJumper2,
		"JollyJumper3",
		AchievementConstants.JollyJumper3,
		"HotPursuit",
		AchievementConstants.HotPursuit,
		"SecretAgent",
		AchievementConstants.SecretAgent,
		"SkyHigh",
		AchievementConstants.SkyHigh,
		"Military1",
		AchievementConstants.Military1,
		"Military2",
		AchievementConstants.Military2,
		"Military3",
		AchievementConstants.Military3,
		"SpeedTrap",
		AchievementConstants.SpeedTrap,
		"SafeTheForest",
		AchievementConstants.SafeTheForest,
		"RisingWaterLevels",
		AchievementConstants.RisingWaterLevels);

	void Awake(){

		// Copies the stored unlock entries so reversing leaves player data untouched; after the
		// reverse the last stored entry is listed first.
		earned = new List<string>(PlayerData.Instance.AchUnlocks.Entries);
		earned.Reverse();
		names = AchievementManager.GetNonHiddenAchievements ();
		hidden = AchievementManager.GetHiddenAchievements ();
		btns = new List<Button>();

		foreach (string ach in earned) {
			object variable = null;
			string familyName;
			string title;
			string description;
			// Gives the family name, which keys the description text and the tier check, and the
			// title shown on the row.
			AchievementManager.GetTitle (ach, out familyName, out title);
			if (variables.TryGetValue (ach, out variable)) {
				// Skips a tiered entry when the next tier is also earned, so only the highest tier
				// is listed. The tier is the last character of the id, e.g. "Vandal2" checks
				// familyName + 3. The check only runs when the family name differs from the id,
				// and it assumes the id ends in a digit, else int.Parse throws.
				if(familyName != ach && PlayerData.Instance.AchUnlocks.ContainsEntry(familyName + (int.Parse(ach.Substring(ach.Length - 1, 1)) + 1))){
					continue;
				}
				description = string.Format (LocalizationExtension.l (familyName + "_Description", "Achievements"), variable);
			} else {
				if(familyName != ach && PlayerData.Instance.AchUnlocks.ContainsEntry(familyName + (int.Parse(ach.Substring(ach.Length - 1, 1)) + 1))){
					continue;
				}
				description = LocalizationExtension.l (familyName + "_Description", "Achievements");
			}
			
			GameObject ob = Instantiate (AchievementUnLockedPrefab);
			ob.transform.SetParent (this.transform);
			ob.transform.localScale = Vector3.one;
			ob.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
			AchievementUIElement unlock = ob.GetComponent<AchievementUIElement>();
			if (unlock != null){
				unlock.setTitleAndText(title, description);
				unlock.setHeight();
				unlock.achUI = this;
				unlock.panelTop = panelTop;
				unlock.remembererBottom = remembererBottom;
				unlock.remembererTop = remembererTop;
				unlock.remembererTop2 = remembererTop2;
				
				// Badge sprites are looked up by achievement id under Resources; a missing sprite
				// leaves the prefab's own image in place.
				Sprite badgeImage = Resources.Load<Sprite>("Badges/Small/" + ach);
				if (badgeImage != null) {
					unlock.setBadge (badgeImage);
				}
			}else{
				Debug.LogError("This achievement object didn't have an AchievementUIElement: " + ach);
			}
			
			Button b = ob.GetComponent<Button> ();
			if (b != null) {
				btns.Add (b);
			} else {
				Debug.LogError (ach + " doesn't have a button");
			}
		}
		foreach (string ach in names) {
			// Earned ids are skipped so an earned achievement is not listed again as a locked row.
			if (!earned.Contains (ach)) {
				object variable = null;
				string familyName;
				string title;
				string description;
				AchievementManager.GetTitle (ach, out familyName, out title);
				if (variables.TryGetValue (ach, out variable)) {
					description = string.Format (LocalizationExtension.l (familyName + "_Description", "Achievements"), variable);
				} else {
					description = LocalizationExtension.l (familyName + "_Description", "Achievements");
				}
				// Stored progress, passed to setCoins as a percent, so 45 shows as a 45 % fill.
				long progress = PlayerData.Instance.GetLongProperty ("AchProgress." + ach).Value;

				GameObject ob = Instantiate (AchievementLockedPrefab);
				ob.transform.SetParent (this.transform);
				ob.transform.localScale = Vector3.one;
				ob.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
				AchievementUIElement locked = ob.GetComponent<AchievementUIElement>();
				if (locked != null) {
					locked.setTitleAndText (title, description);
					// Only locked visible rows show the coin reward and progress; earned and
					// hidden rows skip setCoins.
					locked.setCoins (AchievementManager.GiveCoins (ach), progress);
					locked.setHeight ();
					locked.achUI = this;
					locked.panelTop = panelTop;
					locked.remembererBottom = remembererBottom;
					locked.remembererTop = remembererTop;
					locked.remembererTop2 = remembererTop2;
				}else{
					Debug.LogError("This achievement object didn't have an AchievementUIElement: " + ach);
				}
						
				Button b = ob.GetComponent<Button> ();
				if (b != null) {
					btns.Add (b);
				} else {
					Debug.LogError (ach + " doesn't have a button");
				}
			}
		}
		// Hidden achievements are listed as locked rows with a shared title whether or not they
		// are earned, and their description hints at the car section they fall in.
		foreach (string ach in hidden) {
			string title = LocalizationExtension.l ("Hidden_Title", "Achievements");
			string description;
			// The position of the id in AchievementsToCars picks the hint. Markers are tested from
			// Tank down to Coupe, so the first marker found at or before the id wins; if the
			// markers run Coupe, Pickup, IceTruck, Tank, an id between "Pickup:" and "IceTruck:"
			// takes the Pickup branch. Each hint has a second text for when that car is not in the
			// UnlockedCars set.
			int index = AchievementConstants.AchievementsToCars.IndexOf(ach);
			if(index >= AchievementConstants.AchievementsToCars.IndexOf("Tank:")){
				if(PlayerData.Instance.IsInSet("UnlockedCars", "Tank")) {
					description = LocalizationExtension.l ("TankHidden_Description", "Achievements");
				}else{
					description = LocalizationExtension.l ("TankLockedHidden_Description", "Achievements");
				}
			}else if(index >= AchievementConstants.AchievementsToCars.IndexOf("IceTruck:")){
				if(PlayerData.Instance.IsInSet("UnlockedCars", "IceTruck")) {
					description = LocalizationExtension.l ("IceHidden_Description", "Achievements");
				}else{
					description = LocalizationExtension.l ("IceLockedHidden_Description", "Achievements");
				}
			}else if(index >= AchievementConstants.AchievementsToCars.IndexOf("Pickup:")){
				if(PlayerData.Instance.IsInSet("UnlockedCars", "Pickup")) {
					description = LocalizationExtension.l ("TNTHidden_Description", "Achievements");
				}else{
					description = LocalizationExtension.l ("TNTLockedHidden_Description", "Achievements");
				}
			}else if(index >= AchievementConstants.AchievementsToCars.IndexOf("Coupe:")){
				if(PlayerData.Instance.IsInSet("UnlockedCars", "Coupe")) {
					description = LocalizationExtension.l ("CoupeHidden_Description", "Achievements");
				}else{
					description = LocalizationExtension.l ("CoupeLockedHidden_Description", "Achievements");
				}
			}else{
				description = LocalizationExtension.l ("Hidden_Description", "Achievements");
			}
			GameObject ob = Instantiate (AchievementLockedPrefab);
			ob.transform.SetParent (this.transform);
			ob.transform.localScale = Vector3.one;
			ob.GetComponent<RectTransform> ().anchoredPosition3D = Vector3.zero;
			AchievementUIElement locked = ob.GetComponent<AchievementUIElement>();
			Button b = ob.GetComponent<Button> ();
			if (b != null) {
				btns.Add (b);
			} else {
				Debug.LogError (ach + " doesn't have a button");
			}
			if (locked != null) {
				locked.setTitleAndText (title, description);
				locked.setHeight();
				locked.achUI = this;
				locked.panelTop = panelTop;
				locked.remembererBottom = remembererBottom;
				locked.remembererTop = remembererTop;
				locked.remembererTop2 = remembererTop2;
			}
		}

		// Hidden rows count here too.
		numElements = btns.Count;

		// Links each row to its neighbours; the first row goes up to AchButton and the last down
		// to BackButton, while left and right always lead to BackButton and AchButton. The
		// first-row branch reads btns[1], so this needs at least two rows.
		for(int i = 0; i < numElements; i++){
			Navigation n = btns [i].navigation;
			if (i != 0 && i != numElements - 1) {
				n.selectOnUp = btns[i - 1];
				n.selectOnDown = btns[i + 1];
			} else if (i == 0){
				n.selectOnDown = btns[1];
				n.selectOnUp = AchButton;
			}else{
				n.selectOnUp = btns[i - 1];
				n.selectOnDown = BackButton;
			}
			
			n.selectOnRight = AchButton;
			n.selectOnLeft = BackButton;
			
			btns [i].navigation = n;
            
		}
		// Right from BackButton jumps to the fourth row and up to the first, which needs at least
		// four rows.
		Navigation backNavigation = BackButton.navigation;
		backNavigation.selectOnRight = btns [3];
		backNavigation.selectOnUp = btns [0];
		BackButton.navigation = backNavigation;
		
		Navigation upperMenuNavigation = AchButton.navigation;
		// Down from AchButton enters the list at its first row.
		upperMenuNavigation.selectOnDown = btns [0];
		AchButton.navigation = upperMenuNavigation;
	}

	void Update(){
		// Escape, the controller's Action2 or a circle button release counts as back.
		// GameScene.BackKeyHandled is shared: while it is set this handler stays quiet, and
		// setting it here stops other handlers from reacting to the same press.
		if ((Input.GetKeyUp (KeyCode.Escape) || InControl.InputManager.ActiveControllerDevice.Action2.WasReleased || InControl.InputManager.ActiveDevice.GetControl(InControl.InputControlType.CircleButton).WasReleased) && !GameScene.BackKeyHandled) {
			GameScene.BackKeyHandled = true;
			MainMenu.Instance.OnAchievementPressed ();
		}
	}
	
	/// <summary>
	/// Empty until Awake has built the rows.
	/// </summary>
	public List<Button> getButtons(){
		return btns;
	}
}
