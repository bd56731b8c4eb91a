/*
 * Describes one selectable story option. Clean normalises placeholder strings, while CanAfford and
 * RequirementsMet decide whether the option can be picked. Apply commits the option to the shared
 * player state through Player and PlayerController. It first records the choice, tags, cost and
 * glory, then grants money, equipment, memory, automatic perks and achievements. GetRewardText
 * sums up the gains for AdventureManager and also unlocks the reward equipment, so it should run
 * once per application.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class AdventureChoice
{
	public const int EternalTournamentEasy = 155;

	public const int EternalTournamentMedium = 156;

	public const int EternalTournamentHard = 157;

	/// <summary>
	/// Setting any of these as this choice's memory reports partial LadiesMan progress, keyed by
	/// the memory string.
	/// </summary>
	public static readonly string[] ladiesManMemories = new string[4] { "MARRIED_BEARBERRY", "MARRIED_PRECIOUS", "MARRIED_FALLOW", "MARRIED_DAYLIGHT" };

	public int id;

	public string text = string.Empty;

	public int nextScreenId;

	public int characterId;

	public bool isGlorious;

	public int glory;

	public float gloryCombat;

	public string rewardEquipmentId = string.Empty;

	public int rewardExperience;

	public int rewardMoney;

	public int costMoney;

	public string requirementPerk = string.Empty;

	public Adventure.Tag[] requirementTags = new Adventure.Tag[0];

	public int requirementChoice;

	public string requirementMemory = string.Empty;

	public int requirementMoney;

	public string exclusionPerk = string.Empty;

	public int exclusionChoice;

	public Adventure.Tag exclusionTag;

	public Gender genderSpecific;

	public string exclusionMemory = string.Empty;

	public string memory = string.Empty;

	public Adventure.Tag[] tags = new Adventure.Tag[3];

	/// <summary>
	/// Any positive characterId marks the choice as a fight; zero or negative means none.
	/// </summary>
	public bool isFight => characterId >= 1;

	/// <summary>
	/// Turns the placeholders "0", "-1" and blank strings into empty strings, so later checks only
	/// need to test for emptiness. The fields must be non-null because Trim is called on each.
	/// </summary>
	public void Clean()
	{
		if (requirementPerk == "0" || requirementPerk == "-1" || requirementPerk.Trim().Length == 0)
		{
			requirementPerk = string.Empty;
		}
		if (requirementMemory == "0" || requirementMemory == "-1" || requirementMemory.Trim().Length == 0)
		{
			requirementMemory = string.Empty;
		}
		if (exclusionPerk == "0" || exclusionPerk == "-1" || exclusionPerk.Trim().Length == 0)
		{
			exclusionPerk = string.Empty;
		}
		if (exclusionMemory == "0" || exclusionMemory == "-1" || exclusionMemory.Trim().Length == 0)
		{
			exclusionMemory = string.Empty;
		}
		if (memory == "0" || memory == "-1" || memory.Trim().Length == 0)
		{
			memory = string.Empty;
		}
		if (rewardEquipmentId == "0" || rewardEquipmentId == "-1" || rewardEquipmentId.Trim().Length == 0)
		{
			rewardEquipmentId = string.Empty;
		}
	}

	/// <summary>
	/// Only the cost is checked here; a zero or negative costMoney is always affordable, and the
	/// silver is taken later in ApplyPartOne.
	/// </summary>
	public bool CanAfford()
	{
		if (costMoney > 0 && Player.GetCareerData().money < costMoney)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns false at the first rule that fails; it only reads player state.
	/// </summary>
	public bool RequirementsMet()
	{
		// A required perk counts as held if it appears among the character's perks, home upgrades
		// or equipment perks.
		if (!string.IsNullOrEmpty(requirementPerk) && !Player.GetCharacterData().perks.Contains(requirementPerk) && !Player.GetCharacterData().homeUpgrades.Any((Perk building) => building.id == requirementPerk) && !Player.GetCharacterData().equipmentPerks.Any((Perk equipment) => equipment.id == requirementPerk))
		{
			return false;
		}
		// A genderSpecific of Both lets any gender pick the choice.
		if (genderSpecific != Gender.Both && Player.GetCharacterData().gender != genderSpecific)
		{
			return false;
		}
		// Unlike costMoney, this only checks the balance and never deducts it.
		if (Player.GetCareerData().money < requirementMoney)
		{
			return false;
		}
		bool found = false;
		// Each tag must appear in the career tags. The first None entry ends the list, so for [A,
		// None, B] only A is required.
		for (int i = 0; i < requirementTags.Length; i++)
		{
			if (requirementTags[i] == Adventure.Tag.None)
			{
				break;
			}
			found = false;
			for (int j = 0; j < Player.GetCareerData().tags.Count; j++)
			{
				if (requirementTags[i] == Player.GetCareerData().tags[j])
				{
					found = true;
					break;
				}
			}
			if (!found)
			{
				return false;
			}
		}
		if (requirementChoice > 0 && !Player.GetCareerData().choices.Contains(requirementChoice))
		{
			return false;
		}
		if (requirementMemory != null && requirementMemory.Length > 0 && !Player.GetCareerData().memories.Contains(requirementMemory))
		{
			return false;
		}
		// The excluded perk is searched in the same three places as the required perk.
		if (exclusionPerk != null && exclusionPerk.Length > 0 && (Player.GetCharacterData().perks.Contains(exclusionPerk) || Player.GetCharacterData().homeUpgrades.Any((Perk building) => building.id == exclusionPerk) || Player.GetCharacterData().equipmentPerks.Any((Perk equipment) => equipment.id == exclusionPerk)))
		{
			return false;
		}
		if (exclusionChoice > 0 && Player.GetCareerData().choices.Contains(exclusionChoice))
		{
			return false;
		}
		if (exclusionTag != Adventure.Tag.None && Player.GetCareerData().tags.Contains(exclusionTag))
		{
			return false;
		}
		if (exclusionMemory != null && exclusionMemory.Length > 0 && Player.GetCareerData().memories.Contains(exclusionMemory))
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Runs the two halves in order; calling only one leaves the other half's effects unapplied.
	/// </summary>
	public void Apply()
	{
		ApplyPartOne();
		ApplyPartTwo();
	}

	public void ApplyPartOne()
	{
		// Recording the id is what requirementChoice and exclusionChoice on other choices test
		// against.
		PlayerController.Instance.AddChoice(id);
		if (tags != null)
		{
			if (Debug.isDebugBuild && tags.Length == 0)
			{
				Debug.Log("No tags found for " + text);
			}
			for (int i = 0; i < tags.Length; i++)
			{
				// Only tags above None are added, so unset slots in the fixed-size array are
				// skipped.
				if (tags[i] > Adventure.Tag.None)
				{
					PlayerController.Instance.AddTag(tags[i]);
					if (Debug.isDebugBuild)
					{
						Debug.Log(tags[i].ToString() + " added from choice " + text);
					}
				}
				else if (Debug.isDebugBuild)
				{
					Debug.Log("Empty tag");
				}
			}
		}
		else if (Debug.isDebugBuild)
		{
			Debug.Log("No tags found for " + text);
		}
		if (costMoney > 0)
		{
			Player.PaySilver(costMoney);
		}
		if (glory > 0)
		{
			// Glory is scaled by the perk factor and rounded; for example, 10 glory with a factor
			// of 1.5 gives 15.
			PlayerController.Instance.AddGlory(Mathf.RoundToInt(glory * Glory.GetPerkAdventureGloryFactor(Player.GetCharacterData())));
		}
	}

	public void ApplyPartTwo()
	{
		// The multiplier is 1 plus the strongest Money effect among perks plus the strongest among
		// home upgrades; for example, 0.2 and 0.1 turn a reward of 100 into 130.
		float perkBonus = 1f + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().perks) + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().homeUpgrades);
		if (rewardMoney > 0)
		{
			PlayerController.Instance.AddMoney(Mathf.RoundToInt(rewardMoney * perkBonus));
		}
		if (rewardEquipmentId != string.Empty)
		{
			PlayerController.Instance.AddEquipment(rewardEquipmentId);
		}
		if (memory != string.Empty)
		{
			// If a burned part memory is already held, this adds BURNED_CHOICE_MADE and the
			// matching all memory; the part memory itself is still added by the else branch below.
			if (memory == "BURNED_CHRISTIANITY_PART" && Player.GetCareerData().memories.Contains("BURNED_CHRISTIANITY_PART"))
			{
				PlayerController.Instance.AddMemory("BURNED_CHOICE_MADE");
				PlayerController.Instance.AddMemory("BURNED_CHRISTIANITY_ALL");
			}
			if (memory == "BURNED_PAGAN_PART" && Player.GetCareerData().memories.Contains("BURNED_PAGAN_PART"))
			{
				PlayerController.Instance.AddMemory("BURNED_CHOICE_MADE");
				PlayerController.Instance.AddMemory("BURNED_PAGAN_ALL");
			}
			if (memory == "BURNED_WORLDLY_PART" && Player.GetCareerData().memories.Contains("BURNED_WORLDLY_PART"))
			{
				PlayerController.Instance.AddMemory("BURNED_CHOICE_MADE");
				PlayerController.Instance.AddMemory("BURNED_WORLDLY_ALL");
			}
			// A home raid logs the building count and level, then clears every home upgrade; this
			// memory itself is not stored.
			if (memory == "HOME_RAIDED")
			{
				GameStats.Log("home_raided", new Dictionary<string, string>
				{
					{
						"buildings",
						Player.GetCharacterData().homeUpgrades.Count.ToString()
					},
					{
						"level",
						Player.GetCharacterData().level.ToString()
					}
				});
				Player.GetCharacterData().ClearHomeUpgrades();
			}
			else
			{
				PlayerController.Instance.AddMemory(memory);
			}
		}
		// Automatic perks are granted before the message is built so they can be listed in it.
		AutomaticPerkManager automaticPerkManager = new AutomaticPerkManager(this);
		List<Perk> rewards = automaticPerkManager.rewards;
		if (rewards != null)
		{
			for (int i = 0; i < rewards.Count; i++)
			{
				if (rewards[i] != null)
				{
					Player.GetCharacterData().AddPerk(rewards[i].id);
				}
			}
		}
		// This also unlocks the reward equipment, so it is called only here; a null result means
		// there is nothing to announce.
		string rewardText = GetRewardText(rewards);
		if (rewardText != null)
		{
			AdventureManager.Instance.SetMessage(rewardText);
		}
		foreach (string ladiesManMemory in ladiesManMemories)
		{
			if (ladiesManMemory == memory)
			{
				SocialManager.ReportPartialAchievement(SocialManager.Achievement.LadiesMan, memory);
			}
		}
		// Only the hard EternalTournament reports Veteran, but all three raise the count sent for
		// Champion.
		if (id == 210)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.BrotherInLaw, 100.0);
		}
		else if (id == EternalTournamentHard)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.EternalTournamentVeteran, 100.0);
			Player.Instance.totalStats.eternalTournamentCount++;
			SocialManager.ReportAchievement(SocialManager.Achievement.EternalTournamentChampion, Player.Instance.totalStats.eternalTournamentCount);
		}
		else if (id == EternalTournamentMedium || id == EternalTournamentEasy)
		{
			Player.Instance.totalStats.eternalTournamentCount++;
			SocialManager.ReportAchievement(SocialManager.Achievement.EternalTournamentChampion, Player.Instance.totalStats.eternalTournamentCount);
		}
		else if (id == 548)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.RuneSinger, 100.0);
		}
		else if (id == 1279)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.Thickwood, 100.0);
		}
		else if (id == 1328 || id == 1332 || id == 1338)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.RuinedVillage, 100.0);
		}
		else if (id == 1340)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.ForeignStronghold, 100.0);
		}
		else if (id == 1419)
		{
			SocialManager.ReportAchievement(SocialManager.Achievement.LynxBanner, 100.0);
		}
	}

	/// <summary>
	/// Joins the gains as "You gained X Glory, Y Silver Coins, item, perk: name"; the first part
	/// gets the prefix and later parts a comma. Returns null when nothing was gained.
	/// </summary>
	public string GetRewardText(List<Perk> rewardPerks)
	{
		string text = null;
		if (glory > 0)
		{
			// Uses the same formula as ApplyPartOne so the shown number matches the glory granted.
			text = ((text != null) ? (text + ", " + Mathf.RoundToInt(glory * Glory.GetPerkAdventureGloryFactor(Player.GetCharacterData())) + " Glory") : ("You gained " + Mathf.RoundToInt(glory * Glory.GetPerkAdventureGloryFactor(Player.GetCharacterData())) + " Glory"));
		}
		if (rewardMoney > 0)
		{
			float perkBonus = 1f + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().perks) + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().homeUpgrades);
			text = ((text != null) ? (text + ", " + Mathf.RoundToInt(rewardMoney * perkBonus) + " Silver Coins") : ("You gained " + Mathf.RoundToInt(rewardMoney * perkBonus) + " Silver Coins"));
		}
		// Equipment is named only while still locked and is unlocked here, so a second call would
		// leave it out.
		if (rewardEquipmentId != null && rewardEquipmentId != string.Empty && !EquipmentPersistentData.IsUnlocked(rewardEquipmentId))
		{
			text = ((text != null) ? (text + ", " + Equipment.GetEquipmentPerk(rewardEquipmentId).name) : ("You gained " + Equipment.GetEquipmentPerk(rewardEquipmentId).name));
			EquipmentPersistentData.Unlock(rewardEquipmentId);
		}
		if (rewardPerks != null)
		{
			for (int i = 0; i < rewardPerks.Count; i++)
			{
				if (rewardPerks[i] != null)
				{
					text = ((text != null) ? (text + ", perk: " + rewardPerks[i].name) : ("You gained perk: " + rewardPerks[i].name));
				}
			}
		}
		return text;
	}

	public AdventureChoice Clone()
	{
		return Clone(this);
	}

	/// <summary>
	/// The copy is shallow: the requirementTags and tags arrays are shared, so changing an element
	/// in one copy changes the other.
	/// </summary>
	public static AdventureChoice Clone(AdventureChoice original)
	{
		return new AdventureChoice
		{
			id = original.id,
			text = original.text,
			nextScreenId = original.nextScreenId,
			characterId = original.characterId,
			isGlorious = original.isGlorious,
			glory = original.glory,
			gloryCombat = original.gloryCombat,
			rewardEquipmentId = original.rewardEquipmentId,
			rewardExperience = original.rewardExperience,
			rewardMoney = original.rewardMoney,
			costMoney = original.costMoney,
			requirementPerk = original.requirementPerk,
			requirementTags = original.requirementTags,
			requirementChoice = original.requirementChoice,
			requirementMemory = original.requirementMemory,
			requirementMoney = original.requirementMoney,
			exclusionPerk = original.exclusionPerk,
			exclusionChoice = original.exclusionChoice,
			exclusionTag = original.exclusionTag,
			genderSpecific = original.genderSpecific,
			exclusionMemory = original.exclusionMemory,
			memory = original.memory,
			tags = original.tags
		};
	}
}
