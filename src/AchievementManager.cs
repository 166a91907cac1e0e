/*
 * Awards achievements based on how the player plays. It watches the active game scene, the
 * player's car and the saved player totals. Threshold checks, run both live and at game over, call
 * UnlockAchievement or ProgressAchievement, which store results in PlayerData and report them to
 * the Unity Social platform. Each unlock is also recorded in a static per-round list, which holds
 * back further tiers of the same family and backs CoinsQueued until EmptyAchList reports and
 * clears it. Tiered achievements share a family name ending in a digit, and GiveNextAchievement
 * and RevealAchievement use that digit to reveal the next tier.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;

public class AchievementManager : SingletonObject<AchievementManager> {
	private static readonly Dictionary<string, object> mAchievements = AchievementsClassic.Achievements;
	private static readonly Dictionary<string, object> mCoins = AchievementsClassic.Coins;
	/// <summary>
	/// Entries are removed as achievements are earned or revealed; the hidden-count and
	/// hidden-family methods read what remains.
	/// </summary>
	private static IList hiddenAchs = AchievementsClassic.hiddenAchs;

	/// <summary>
	/// Names unlocked since the last EmptyAchList call; it is static, so it is shared by every
	/// instance and survives scene changes.
	/// </summary>
	private static readonly List<string> mUnLocksThisRound = new List<string>();

	public void OnEnable() {
		// The manager lives as long as the program, so the player is signed in once.
		GameScene.SignIn();
		this.SubscribeToPlayerStatistics();
	}

	/// <summary>
	/// Nested subscriptions: each non-null GameSceneManager triggers a subscription to its player
	/// car, and each car gets its own stat streams. AddTo ties car-level streams to the car and
	/// scene-level streams to the scene object, so they are disposed when those GameObjects are
	/// destroyed.
	/// </summary>
	private void SubscribeToPlayerStatistics() {
		GameSceneManager.Instance
			.Where(x => x != null)
			.Subscribe(gsm => {
				gsm.playerCar
					.Where(x => x != null)
					.Subscribe(pc => {
						// When changes to max peak altitude occur in the PlayerCar
						pc.globalMaxPeakAltitude
							.Subscribe(x => { if (x >= AchievementConstants.SkyHigh) UnlockAchievement("SkyHigh"); })
							.AddTo(pc);

						// When car dives into water check if it's an ice truck
						pc.CheckForDive
							.Subscribe(x => { if (x && pc.GetComponent<IceTruck>() != null) UnlockAchievement("FeedTheFish"); })
							.AddTo(pc);

						// When changes to actual cars crashed occur in the PlayerCar
						pc.ActualCarsCrashedChanged
							.Subscribe(acc => {
								// Sums crash counts only for entries whose type is in the
								// sport-car list. For example, entries of 2 and 3 sport cars plus
								// 5 other cars give 5.
								var sportCarsCrashed = 0;
								for (var i = 0; i < acc.Count; i++) {
									if (Array.Exists(AchievementConstants.sportcars, element => element == acc[i].type)) {
										sportCarsCrashed += (int)acc[i].num;
									}
								}
								if (sportCarsCrashed >= AchievementConstants.SpeedTrap) UnlockAchievement("SpeedTrap");
							})
							.AddTo(pc);

						// When total cars crashed changes in the PlayerCar
						pc.crashesTotal
							.Subscribe(ct => {
								// Tiers are checked in nesting order, so a higher tier is only
								// tried once the lower threshold is met. Within one round,
								// UnlockAchievement still lets only the first new tier of a family
								// through.
								if (!pc.car.tankMode) {
									if (ct >= AchievementConstants.SmashUp1) {
										UnlockAchievement("SmashUp1");
										if (ct >= AchievementConstants.SmashUp2) {
											UnlockAchievement("SmashUp2");
											if (ct >= AchievementConstants.SmashUp3) {
												UnlockAchievement("SmashUp3");
												if (ct >= AchievementConstants.SmashUp4) {
													UnlockAchievement("SmashUp4");
													if (ct >= AchievementConstants.SmashUp5) UnlockAchievement("SmashUp5");
												}
											}
										}
									}
								}
							})
							.AddTo(pc);

						// When total damage caused changes in the PlayerCar
						pc.damageCaused
							.Subscribe(dc => { if (!pc.car.HasCrashed && dc >= AchievementConstants.SecretAgent) UnlockAchievement("SecretAgent"); })
							.AddTo(pc);

						// When total tank cars destroyed changes in the tank
						if (pc.car.classicTankMode) {
							// Assumes a Tank component exists whenever classicTankMode is set at
							// subscription time.
							pc.GetComponent<Tank>().CarsDestroyed
								.Subscribe(cd => {
									if (cd >= AchievementConstants.Military1) UnlockAchievement("Military1");
									if (cd >= AchievementConstants.Military2) UnlockAchievement("Military2");
									if (cd >= AchievementConstants.Military3) UnlockAchievement("Military3");
								})
								.AddTo(pc);
						}

						// When total ice truck jumps changes
						if (pc.GetComponent<IceTruck>() != null) {
							pc.GetComponent<IceTruck>().CarJumps
								.Subscribe(cj => {
									if (cj >= AchievementConstants.JollyJumper1) UnlockAchievement("JollyJumper1");
									if (cj >= AchievementConstants.JollyJumper2) UnlockAchievement("JollyJumper2");
									if (cj >= AchievementConstants.JollyJumper3) UnlockAchievement("JollyJumper3");
									if (cj >= AchievementConstants.JollyJumper4) UnlockAchievement("JollyJumper4");
								})
								.AddTo(pc);
						}

						// When total police escapes changes
						pc.policeEscape
							.Subscribe(pe => { if (pe >= AchievementConstants.HotPursuit) UnlockAchievement("HotPursuit"); })
							.AddTo(pc);
					})
					.AddTo(gsm);

				// Progress is the running total divided by the target. For example, 25 cars
				// underwater with a target of 50 gives 0.5, which ProgressAchievement stores as
				// 50.
				PlayerData.Instance.numCarsUnderwater.Total
					.Subscribe(ncuw => { ProgressAchievement("RisingWaterLevels", (float)ncuw / AchievementConstants.RisingWaterLevels); })
					.AddTo(gsm);
				PlayerData.Instance.numWoodTrucks.Total
					.Subscribe(nwt => { ProgressAchievement("SafeTheForest", (float)nwt / AchievementConstants.SafeTheForest); })
					.AddTo(gsm);
				PlayerData.Instance.ConesCollected.Total
					.Subscribe(cc => {
						ProgressAchievement("IceCream1", (float)cc / AchievementConstants.IceCones1);
						ProgressAchievement("IceCream2", (float)cc / AchievementConstants.IceCones2);
						ProgressAchievement("IceCream3", (float)cc / AchievementConstants.IceCones3);
					})
					.AddTo(gsm);
			})
			.AddTo(this);
	}

	/// <summary>
	/// Called with the run's caused value. It reads the state of PlayerCar.active at that moment,
	/// so it must run before that car is replaced.
	/// </summary>
	public void StartGameOverProcessing(long caused) {
		if (PlayerCar.active.crashesTotal.Value == 0 && PlayerCar.active.treeCrashed) UnlockAchievement("NatureBoy");
		if (caused == 0) UnlockAchievement("Zero");
		if (PlayerCar.active.CheckForDive.Value && PlayerCar.active.crashesTotal.Value == 1) UnlockAchievement("LetsGoDiving");
		if (!PlayerCar.active.car.tankMode) {
			if (caused >= AchievementConstants.CrashMaster1) {
				UnlockAchievement("CrashMaster1");
				if (caused >= AchievementConstants.CrashMaster2) {
					UnlockAchievement("CrashMaster2");
					if (caused >= AchievementConstants.CrashMaster3) {
						UnlockAchievement("CrashMaster3");
						if (caused >= AchievementConstants.CrashMaster4) {
							UnlockAchievement("CrashMaster4");
							if (caused >= AchievementConstants.CrashMaster5) UnlockAchievement("CrashMaster5");
						}
					}
				}
			}
		}
		// Read as a float so that the divisions below give fractional progress instead of integer
		// division.
		float totalCrashValue = PlayerData.Instance.TotalCrashValue.TotalValue;

		ProgressAchievement("Vandal1", totalCrashValue / AchievementConstants.Vandal1);
		ProgressAchievement("Vandal2", totalCrashValue / AchievementConstants.Vandal2);
		ProgressAchievement("Vandal3", totalCrashValue / AchievementConstants.Vandal3);
		ProgressAchievement("Vandal4", totalCrashValue / AchievementConstants.Vandal4);
		ProgressAchievement("Vandal5", totalCrashValue / AchievementConstants.Vandal5);

		if (PlayerCar.active.car.classicTankMode && PlayerCar.active.car.Lane == 0) UnlockAchievement("TankSmart");
	}

	private static void ResetHiddenAchievements() {
		hiddenAchs = AchievementsClassic.hiddenAchs;
	}

	/// <summary>
	/// Reveals the tier after each stored unlock, so a player who holds "Vandal2" sees "Vandal3".
	/// </summary>
	public static void LoadFromVault() {
		foreach (var s in PlayerData.Instance.AchUnlocks.Entries) {
			// An earned entry is no longer hidden, the first tier of a hidden family included.
			hiddenAchs.Remove(s);
			RevealAchievement(GiveNextAchievement(s));
		}
	}

	// Synchronize the platform's achievement data with what is stored locally
	public static void SynchUp() {
		// Each stored unlock is reported as fully complete and its next tier as started. This only
		// happens when signed in and outside a running game.
		if (!Social.localUser.authenticated) return;
		foreach (var s in PlayerData.Instance.AchUnlocks.Entries) {
			var ach = mAchievements.GetString(s);
			if (ach == null) continue;
			if (Social.localUser.authenticated && !GameSceneManager.GameStarted) {
				Social.ReportProgress(ach, 100.0, obj => { });
				var nextAch = GiveNextAchievement(s);
				var next = mAchievements.GetString(nextAch);
				if (next != null) {
					Social.ReportProgress(next, 0.0, obj => { });
				}
			}
		}
	}

	/// <summary>
	/// Returns early if the name is already saved or its family already unlocked this round;
	/// otherwise it records, rewards and announces the name.
	/// </summary>
	public static void UnlockAchievement(string name) {
		if (PlayerData.Instance.AchUnlocks.ContainsEntry(name)) return;
		string title, familyName;
		GetTitle(name, out familyName, out title);
		// Matches on the tier-less family name, so after one tier of a family is recorded this
		// round, later tiers of that family return here until EmptyAchList clears the list. For
		// example, after "SmashUp1", "SmashUp2" is skipped because "SmashUp1" contains "SmashUp".
		if (mUnLocksThisRound.FirstOrDefault(s => s.Contains(familyName)) != null) return;
		Debug.Log("Name: " + familyName + "; Title: " + title);

		// Added to the round list before the lookup below, so a name unknown to mAchievements
		// still blocks its family for the round and is counted by CoinsQueued (as 0 if it has no
		// coin entry).
		mUnLocksThisRound.Add(name);
		var nextAch = string.Empty;
		if (mAchievements.GetString(name) != null) {
			var coins = GiveCoins(name);
			PlayerData.Instance.AchUnlocks.AddEntry(name);

			// Check for more unlocks
			nextAch = GiveNextAchievement(name);

			// Try to queue a notification
			if (NotificationPanel.Instance != null) NotificationPanel.Instance.QueueAchievementNotification();
			// If we're in a run, queue it there
			if (GameSceneManager.Active != null) GameSceneManager.Active.QueueAchievement(name);

			AnalyticsProvider.CustomEvent("achievement.unlocked", "id", name);
			RevealAchievement(nextAch);
		}
	}

	/// <summary>
	/// Stores progress as a truncated percentage, e.g. 0.456 becomes 45. A value of 1 or more
	/// unlocks the achievement; values are not clamped.
	/// </summary>
	public static void ProgressAchievement(string name, float progress) {
		// If we've already unlocked that achievement, abort
		if (PlayerData.Instance.AchUnlocks.ContainsEntry(name)) return;
		PlayerData.Instance.GetLongProperty("AchProgress." + name).Value = (long) (progress * 100f);
		if (progress >= 1) {
			UnlockAchievement(name);
		}
	}

	/// <summary>
	/// Names not found in mAchievements, including non-tiered names returned unchanged by
	/// GiveNextAchievement, change nothing.
	/// </summary>
	public static void RevealAchievement(string name) {
		var ach = mAchievements.GetString(name);
		if (ach != null) {
			hiddenAchs.Remove(name);
			if (Social.localUser.authenticated) {
				Social.ReportProgress(ach, 0.0, obj => {});
			}
		}
	}

	/// <summary>
	/// Swaps a final digit 1–4 for the next one, so "Vandal3" becomes "Vandal4". Any other ending,
	/// such as "Zero" or "Vandal5", returns the name unchanged.
	/// </summary>
	private static string GiveNextAchievement(string name) {
		var c = name[name.Length - 1];
		var s = name.Substring(0, name.Length - 1);
		switch (c) {
			case '1':
				s = s + "2";
				return s;
			case '2':
				s = s + "3";
				return s;
			case '3':
				s = s + "4";
				return s;
			case '4':
				s = s + "5";
				return s;
			default:
				return name;
		}
	}

	public static int GiveCoins(string name) {
		object coins;
		// Stored values are boxed; the cast requires them to be int.
		if (mCoins.TryGetValue(name, out coins)) {
			return (int)coins;
		}
		return 0;
	}

	/// <summary>
	/// Refreshes hidden state from saved unlocks first, then takes every hidden name out of the
	/// full key list.
	/// </summary>
	public static List<string> GetNonHiddenAchievements() {
		LoadFromVault();
		var achs = mAchievements.Keys.ToList();
		for (var i = 0; i < hiddenAchs.Count; i++) {
			achs.Remove((string)hiddenAchs[i]);
		}
		return achs;
	}

	public static List<string> AllAchievements {
		get { return mAchievements.Keys.ToList(); }
	}

	/// <summary>
	/// Coins for the unlocks recorded this round, summed from the coin table.
	/// </summary>
	public long CoinsQueued {
		get {
			long coins = 0;
			for (var i = 0; i < mUnLocksThisRound.Count; i++) {
				coins += GiveCoins(mUnLocksThisRound[i]);
			}
			return coins;
		}
	}

	/// <summary>
	/// Reports each known round unlock at 100% and reveals its next tier only when signed in. The
	/// list is cleared either way, so unlocks made while offline are not reported here.
	/// </summary>
	public void EmptyAchList() {
		for (var i = 0; i < mUnLocksThisRound.Count; i++) {
			var id = mUnLocksThisRound[i];
			var ach = mAchievements.GetString(id);
			if (ach == null) continue;
			if (Social.localUser.authenticated) {
				Social.ReportProgress(ach, 100.0, obj => { });

				var nextAch = GiveNextAchievement(id);
				RevealAchievement(nextAch);
			}
		}
		mUnLocksThisRound.Clear();
	}

	/// <summary>
	/// Counts families rather than tiers by counting each change of family name between
	/// neighbouring entries. For example, "Military1", "Military2", "TankSmart" gives 2. Tiers of
	/// one family are counted once only when they sit next to each other.
	/// </summary>
	public static int GetNumHidden() {
		LoadFromVault();
		var count = 0;
		var lastAch = String.Empty;
		for (var i = 0; i < hiddenAchs.Count; i++) {
			var ach = (string)hiddenAchs[i];
			ach = ach.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			if (ach != lastAch) count += 1;
			lastAch = ach;
		}
		return count;
	}

	/// <summary>
	/// Uses the same neighbour comparison as GetNumHidden but returns the family names.
	/// </summary>
	public static List<string> GetHiddenAchievements() {
		LoadFromVault();
		var families = new List<string>();
		var lastAch = String.Empty;
		for (var i = 0; i < hiddenAchs.Count; i++) {
			var ach = (string)hiddenAchs[i];
			ach = ach.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			if (ach != lastAch) families.Add(ach);
			lastAch = ach;
		}
		return families;
	}

	/// <summary>
	/// Splits a name into family and title. "CrashMaster3" gives family "CrashMaster" and the
	/// localized "CrashMaster_Title" format filled with "III". Only the last digit picks the
	/// numeral, and any digit other than 1–4 becomes "V".
	/// </summary>
	public static void GetTitle(string ach, out string name, out string title) {
		string localizedTitle, familyName;
		if (char.IsDigit(ach, ach.Length - 1)) {
			familyName = ach.TrimEnd('0', '1', '2', '3', '4', '5', '6', '7', '8', '9');
			var tier = ach.Substring(ach.Length - 1, 1);
			if (tier == "1") {
				tier = "I";
			}
			else if (tier == "2") {
				tier = "II";
			}
			else if (tier == "3") {
				tier = "III";
			}
			else if (tier == "4") {
				tier = "IV";
			}
			else {
				tier = "V";
			}
			localizedTitle = string.Format(LocalizationExtension.l(familyName + "_Title", "Achievements"), tier);
		}
		else {
			familyName = ach;
			localizedTitle = LocalizationExtension.l(familyName + "_Title", "Achievements");
		}
		title = localizedTitle;
		name = familyName;
	}

	/// <summary>
	/// Inverse of ProgressAchievement's storage: a stored 45 returns 0.45, and any saved unlock
	/// returns 1.
	/// </summary>
	public static float GetProgress(string name) {
		// If we've already unlocked that achievement, abort
		if (PlayerData.Instance.AchUnlocks.ContainsEntry(name)) return 1.0f;
		var check = PlayerData.Instance.GetLongProperty("AchProgress." + name);
		return check != null ? check.Value / 100f : 0.0f;
	}
}
