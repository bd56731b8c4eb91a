/*
 * Glory unlocks. Some perks (perkGlory) and the hunt spots with a required glory stay locked until
 * the player's total glory over all characters reaches the amount, or until the player pays to
 * unlock them now. The price is one epic point per gloryPerEpicPoint glory still missing, at least
 * minPrice: with 1000 glory a perk that needs 4000 costs €30. Paid unlocks and unlocks announced
 * by CheckUnlocks are kept in Unlocks, which is the local save's list (saved with the game) once a
 * SaveManager exists. A hunt's glory is the requiredGlory of its spot in the loaded scene.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UnlockManager {
	[Serializable]
	public class Unlockable {
		public string id;
		public bool isHunt;
	}

	public const int gloryPerEpicPoint = 100;
	public const int minPrice = 5;

	// Glory needed by the glory-locked perks.
	public static readonly Dictionary<string, int> perkGlory = new Dictionary<string, int> {
		{ "moody", 1200 },
		{ "selfish", 1200 },
		{ "loner", 4000 },
		{ "impulsive", 4000 },
		{ "fighting_style_aggressive", 1200 },
		{ "lone_wolf", 4000 },
		{ "eagle_eyes", 4000 },
		{ "flaming_passion", 8000 },
		{ "dauntless", 8000 },
		{ "heart_of_stone", 14000 },
	};

	private static UnlockManager instance;

	public static UnlockManager Instance {
		get {
			if (instance == null)
				instance = new UnlockManager();
			return instance;
		}
	}

	private List<Unlockable> unlocks;

	// Null until a SaveManager exists or something is unlocked.
	public List<Unlockable> Unlocks {
		get {
			if (unlocks == null && SaveManager.Instance != null) {
				if (SaveManager.Instance.LocalSave.unlocks.unlocks == null)
					SaveManager.Instance.LocalSave.unlocks.unlocks = new List<Unlockable>();
				unlocks = SaveManager.Instance.LocalSave.unlocks.unlocks;
			}
			return unlocks;
		}
	}

	public static bool IsLockedPerk(string perkId, int totalGlory) {
		return perkId != null && perkGlory.ContainsKey(perkId) && totalGlory < perkGlory[perkId] && !IsUnlocked(perkId, false);
	}

	public static bool IsLockedPerk(Perk perk, int totalGlory) {
		return perk != null && IsLockedPerk(perk.id, totalGlory);
	}

	public static int GetPerkPrice(string perkId, int totalGlory) {
		if (!IsLockedPerk(perkId, totalGlory))
			return 0;
		return GetPrice(perkGlory[perkId], totalGlory);
	}

	public static string GetPerkLockText(string perkId, int totalGlory) {
		if (!IsLockedPerk(perkId, totalGlory))
			return string.Empty;
		return "Unlocks at " + perkGlory[perkId] + " total Glory (you have " + totalGlory + ").\nUnlock now for €" + GetPerkPrice(perkId, totalGlory);
	}

	public static void UnlockPerk(string perkId) {
		Unlock(perkId, false);
	}

	public static bool IsLockedhunt(string huntId, int totalGlory) {
		int glory = GetHuntGlory(huntId);
		return glory > 0 && totalGlory < glory && !IsUnlocked(huntId, true);
	}

	public static int GetHuntPrice(string huntId, int totalGlory) {
		if (!IsLockedhunt(huntId, totalGlory))
			return 0;
		return GetPrice(GetHuntGlory(huntId), totalGlory);
	}

	public static void UnlockHunt(string huntId) {
		Unlock(huntId, true);
	}

	// Announces, once each, the perks and hunt spots that totalGlory has reached.
	public static void CheckUnlocks(int totalGlory) {
		foreach (KeyValuePair<string, int> entry in perkGlory) {
			if (totalGlory >= entry.Value && !IsUnlocked(entry.Key, false)) {
				Unlock(entry.Key, false);
				Perk perk = Perk.Get(entry.Key);
				OverlayMessageManager.ShowMessage("Perk Unlocked", (perk != null ? perk.name : entry.Key) + " is now available", null);
			}
		}

		foreach (HuntingEntryPoint spot in UnityEngine.Object.FindObjectsOfType<HuntingEntryPoint>()) {
			string huntId = spot.id.ToString();
			if (spot.requiredGlory > 0 && totalGlory >= spot.requiredGlory && !IsUnlocked(huntId, true)) {
				Unlock(huntId, true);
				OverlayMessageManager.ShowMessage("Hunt Unlocked", "A new hunt is now available", null);
			}
		}
	}

	private static int GetPrice(int glory, int totalGlory) {
		return Mathf.Max(minPrice, Mathf.CeilToInt((glory - totalGlory) / (float)gloryPerEpicPoint));
	}

	private static int GetHuntGlory(string huntId) {
		foreach (HuntingEntryPoint spot in UnityEngine.Object.FindObjectsOfType<HuntingEntryPoint>()) {
			if (spot.id.ToString() == huntId)
				return spot.requiredGlory;
		}
		return 0;
	}

	private static bool IsUnlocked(string id, bool isHunt) {
		List<Unlockable> list = Instance.Unlocks;
		if (list == null)
			return false;
		foreach (Unlockable unlockable in list) {
			if (unlockable != null && unlockable.id == id && unlockable.isHunt == isHunt)
				return true;
		}
		return false;
	}

	private static void Unlock(string id, bool isHunt) {
		if (string.IsNullOrEmpty(id) || IsUnlocked(id, isHunt))
			return;
		if (Instance.Unlocks == null)
			Instance.unlocks = new List<Unlockable>();
		Instance.Unlocks.Add(new Unlockable { id = id, isHunt = isHunt });
	}
}
