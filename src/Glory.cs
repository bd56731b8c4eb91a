/*
 * Computes how much glory a character earns and how to rank it. Combat glory scales a base of 100
 * by the two fighters' summed levels times a caller-supplied factor. Perk factors are summed from
 * three sources: learned perks looked up by id, equipment perks and home upgrades. Wealth turns
 * money into glory capped at 1000, and fixed thresholds map a glory total to a level from 0 to 8
 * or a matching name.
 */
using UnityEngine;

public static class Glory {

    public const int baseGlory = 100;

    public const float levelDiffMultiplyer = 0.25f;
    public const float minLevelDiff = 0.25f;

    public static int GetCombatGlory (CharacterData character, CharacterData opponent, float gloryFactor, bool isVictory) {
        // Example: levels 5 and 7 with a factor of 0.5 give (5 + 7) * 0.5 = 6, so 100 * 6 rounds
        // to 600.
        return Mathf.RoundToInt (baseGlory * GetGloryFactor (character, opponent, gloryFactor));
    }

    public static float GetGloryFactor (CharacterData character, CharacterData opponent, float gloryFactor) {
        return (opponent.level + character.level) * gloryFactor;
    }	

	public static float GetEpitethGlory(CharacterData character, LifeTitle epiteth) {		
		float glory = 0;
		for (int i = 0; i < character.perks.Count; i++) {
		}
		return glory;
	}
	
	/// <summary>
	/// Starts from 0, so the result is an additive bonus. AllGlory perks always count, DeathGlory
	/// perks count only on a defeat and CombatGlory perks count in any outcome, and both of the
	/// latter only when IsActiveBeforeCombat holds. On a victory a DeathGlory perk matches no
	/// branch and adds nothing.
	/// </summary>
	public static float GetPerkGloryFactor(CharacterData character, CharacterData opponent, bool isVictory, bool gloriousDeath){
		float gloryFactor = 0;
		Perk perk;
		for (int i = 0; i < character.perks.Count; i++){
			// Learned perks are stored as ids and resolved here, while equipment perks and home
			// upgrades are already Perk objects.
			perk = Perk.Get (character.perks[i]);
			if (perk.effectType == Perk.EffectType.AllGlory) {
				gloryFactor += Perk.GetEffectStrength(perk);
			} else if (!isVictory && perk.effectType == Perk.EffectType.DeathGlory) {
				if (perk.IsActiveBeforeCombat(character, opponent))
					gloryFactor += Perk.GetEffectStrength(perk);
			} else if (perk.effectType == Perk.EffectType.CombatGlory && perk.IsActiveBeforeCombat(character, opponent)) {	
				gloryFactor += Perk.GetEffectStrength(perk);
			}
		}

		for (int i = 0; i < character.equipmentPerks.Count; i++){
			perk = character.equipmentPerks[i];
			if (perk.effectType == Perk.EffectType.AllGlory) { 
				gloryFactor += Perk.GetEffectStrength(perk);
			} else if (!isVictory && perk.effectType == Perk.EffectType.DeathGlory) {
				if (perk.IsActiveBeforeCombat(character, opponent))
					gloryFactor += Perk.GetEffectStrength(perk);
			} else if (perk.effectType == Perk.EffectType.CombatGlory){
				bool active = perk.IsActiveBeforeCombat(character, opponent);
				if (active) {
					float effect = Perk.GetEffectStrength(perk);
					gloryFactor += effect;
				}
			} 
		}

		for (int i = 0; i < character.homeUpgrades.Count; i++){
			perk = character.homeUpgrades[i];
			if (perk.effectType == Perk.EffectType.AllGlory) {
				gloryFactor += Perk.GetEffectStrength(perk);
			} else if (!isVictory && perk.effectType == Perk.EffectType.DeathGlory) {
				if (perk.IsActiveBeforeCombat(character, opponent))
					gloryFactor += Perk.GetEffectStrength(perk);
			} else if (perk.effectType == Perk.EffectType.CombatGlory && perk.IsActiveBeforeCombat(character, opponent)){					
				gloryFactor += Perk.GetEffectStrength(perk);
			} 
		}

		return gloryFactor; 
	}

	public static float GetPerkAdventureGloryFactor(CharacterData character){
		// Starts from 1, so the result works as a multiplier, and only AllGlory perks count; two
		// perks of strength 0.1 give 1.2.
		float gloryFactor = 1;
		Perk perk;
		for (int i = 0; i < character.perks.Count; i++){
			perk = Perk.Get(character.perks[i]);
			if (perk.effectType == Perk.EffectType.AllGlory){
				gloryFactor += Perk.GetEffectStrength(perk);
			} 
		}

		for (int i = 0; i < character.equipmentPerks.Count; i++){
			perk = character.equipmentPerks[i];
			if (perk.effectType == Perk.EffectType.AllGlory) { 
				gloryFactor += Perk.GetEffectStrength(perk);
			} 
		}

		for (int i = 0; i < character.homeUpgrades.Count; i++){
			perk = character.homeUpgrades[i];
			if (perk.effectType == Perk.EffectType.AllGlory) { 
				gloryFactor += Perk.GetEffectStrength(perk);
			}
		}

		return gloryFactor;
	}

    public static int GetWealthGlory (int money) {
        // Below 100 money there is no glory; 250 gives 250 and 5000 is capped at 1000.
        if (money < baseGlory) return 0;
        return Mathf.RoundToInt (Mathf.Clamp(money, 0, 1000));
    }	

	/// <summary>
	/// Example: 5000 is not below 4000 but is below 8000, so it returns level 2.
	/// </summary>
	public static int GetGloryLevel(int glory) {
		if (glory < 1200) return 0;
		if (glory < 4000) return 1;
		if (glory < 8000) return 2;
		if (glory < 14000) return 3;
		if (glory < 33600) return 4;
		if (glory < 48000) return 5;
		if (glory < 88000) return 6;
		if (glory < 145600) return 7;
		return 8;
	}

    /// <summary>
    /// Uses the same thresholds as GetGloryLevel, so each name lines up with a level: 5000 gives
    /// "Impressive", the name for level 2.
    /// </summary>
    public static string GetGloryDescription (int amount) {
	        if (amount < 1200) return "Mundane";
	        if (amount < 4000) return "Ordinary";
	        if (amount < 8000) return "Impressive";
	        if (amount < 14000) return "Notable";
			if (amount < 33600) return "Extraordinary";
			if (amount < 48000) return "Heroic";
			if (amount < 88000) return "Legendary";
			if (amount < 145600) return "Eternal";
	        return "Godlike";    
    }
}

/// <summary>
/// Pairs a title's text with a glory amount.
/// </summary>
public struct LifeTitle {

	public string title;
	public int glory;

    public LifeTitle (string title, int glory) {
        this.title = title;
        this.glory = glory;
	}
}
