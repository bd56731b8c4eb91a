/*
 * Holds a fixed catalogue of outfit skins and answers lookups against it: by id, by id and model,
 * by what a character may wear, and which skins are free. Every lookup scans the static array in
 * order and takes the first match, so entry order decides ties. Materials are loaded from
 * Resources under a Materials/ prefix, either by a skin id or, for a character, by its custom
 * texture with a default chosen from clan and gender. A skin can also be wrapped as an
 * always-active perk with no effect, so it can be shown with a name and description.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class CharacterSkinManager : MonoBehaviour 
{
	public CharacterSkinManager()
	{

	}

	/// <summary>
	/// Array order matters because both GetSkin overloads return the first match: with an empty id
	/// and a model of BasicWarriorFemale, the overload returns warrior_female_plain, the first
	/// entry with that model. Entries with an Unallowed requirement are never offered by
	/// GetAvailableSkinIds, but they can still be found by id.
	/// </summary>
	public readonly static CharacterSkin[] skins = new CharacterSkin[] { 
		new CharacterSkin("warrior_plain", string.Empty, "Plain Outfit", "A reqular plain outfit that is favored by most men.", CharacterSkin.RequirementType.Money, 0, null),
		new CharacterSkin("brother_plain", "brother_test", "Brother's Outfit", string.Empty, CharacterSkin.RequirementType.Unallowed, 0, null), 
		new CharacterSkin("warrior_loner", string.Empty, "Unkept Outfit", "A dirty and unkept outfit. Smells like it looks.", CharacterSkin.RequirementType.Money, 20, null),
		new CharacterSkin("warrior_organized", string.Empty, "Shiningly Clean Outfit", "Impeccably kept white outfit.", CharacterSkin.RequirementType.Money, 30, null),
		new CharacterSkin("warrior_warrior", string.Empty, "Warrior Outfit", "A plain but practical and sturdy outfit that men prefer when going to battle.", CharacterSkin.RequirementType.Money, 80, null),
		new CharacterSkin("warrior_bandit", string.Empty, "Bandit Outfit", "His demeanor betrays his intentions, but he is not ashamed of who he is.", CharacterSkin.RequirementType.Money, 30, null),
		new CharacterSkin("warrior_trader", string.Empty, "Trader Outfit", "An outfit suitable for long journeys while still looking tidy and well-kept.", CharacterSkin.RequirementType.Money, 50, null),
		new CharacterSkin("warrior_camo", string.Empty, "Camo Outfit", "An outfit to make you harder to see in the dark or in the woods.", CharacterSkin.RequirementType.EpicPoints, 25, null),
		new CharacterSkin("warrior_silverlight", string.Empty, "Dark Forest", "There is magic in the air.", CharacterSkin.RequirementType.EpicPoints, 50, null),
		new CharacterSkin("warrior_holytree", string.Empty, "Tree of Life", "The Tree of Life, to remind you of what's important.", CharacterSkin.RequirementType.EpicPoints, 50, null),
		new CharacterSkin("warrior_crusader", string.Empty, "Crusader Outfit", "Bane of pagans and heretics, he is not ashamed to show his colors.", CharacterSkin.RequirementType.Perk, 0, "christian"),
		new CharacterSkin("warrior_pagan_warpaint", string.Empty, "Pagan Warpaint", "Pagan outfit and a magical paintings to give protection in combat.", CharacterSkin.RequirementType.Perk, 0, "pagan"),
		new CharacterSkin("warrior_lynx", string.Empty, "Lynx Outfit", "Outfit with Lynx gloves and secrets long though lost.", CharacterSkin.RequirementType.Perk, 0, "last_of_a_lost_clan"),
		new CharacterSkin("warrior_elk_fanatic", string.Empty, "Elk Clan Fanatic's Outfit", "Outfit worn by the Elk Clan fanatics on warpath.", CharacterSkin.RequirementType.Perk, 0, "elk_clan"),
		new CharacterSkin("warrior_eagle_fanatic", string.Empty, "Eagle Clan Fanatic's Outfit", "Outfit worn by the Eagle Clan fanatics on warpath.", CharacterSkin.RequirementType.Perk, 0, "eagle_clan"),
		new CharacterSkin("warrior_bear_fanatic", string.Empty, "Bear Clan Fanatic's Outfit", "Outfit worn by the Bear Clan fanatics on warpath.", CharacterSkin.RequirementType.Perk, 0, "bear_clan"),
		new CharacterSkin("warrior_female_plain", "BasicWarriorFemale", "Plain Outfit", "A vary plain and basic outfit.", CharacterSkin.RequirementType.Money, 0, null),
		new CharacterSkin("warrior_female_ordinary", "BasicWarriorFemale", "Ordinary Outfit", "A reqular plain outfit that is favored by most women.", CharacterSkin.RequirementType.Money, 0, null),
		new CharacterSkin("warrior_female_trader", "BasicWarriorFemale", "Trader Outfit", "An outfit suitable for long journeys while still looking tidy and well-kept.", CharacterSkin.RequirementType.Money, 50, null),
		new CharacterSkin("warrior_female_silverlight", "BasicWarriorFemale", "Dark Forest", "There is magic in the air.", CharacterSkin.RequirementType.EpicPoints, 50, null),
		new CharacterSkin("warrior_female_bandit", "BasicWarriorFemale", "Bandit Outfit", "Her demeanor betrays her intentions, but she is not ashamed of who she is.", CharacterSkin.RequirementType.Money, 30, null),
		new CharacterSkin("warrior_female_loner", "BasicWarriorFemale", "Unkept Outfit", "A dirty and unkept outfit. Smells like it looks.", CharacterSkin.RequirementType.Money, 20, null),
		new CharacterSkin("warrior_female_pagan_warpaint", "BasicWarriorFemale", "Pagan Warpaint", "Pagan outfit and a magical paintings to give protection in combat.", CharacterSkin.RequirementType.Perk, 0, "proud_in_the_old_ways"),
		new CharacterSkin("MonsterMan", "MonsterMan", "Monster Man", "Monster Man", CharacterSkin.RequirementType.Unallowed, 0, null),
	};

	/// <summary>
	/// Collects, in array order, the ids of skins whose IsAvailableFree returns true, and returns
	/// an empty list if none do.
	/// </summary>
	public static List<string> GetFreeSkins()
	{
		var list = new List<string>();
		for (int iSkin = 0; iSkin < skins.Length; iSkin++)
		{
			if (skins[iSkin].IsAvailableFree())
			{
				list.Add(skins[iSkin].id);
			}
		}
		return list;
	}

	public static CharacterSkin GetSkin(string id)
	{
		// Returns null when no skin has this id; the comparison is ordinal, so case must match.
		return skins.FirstOrDefault(skin => skin.id == id);
	}

	public static CharacterSkin GetSkin(string id, string model)
	{
		// With no id, the skin is picked by model alone; a null model is treated as empty, which
		// selects warrior_plain, the first entry with an empty model.
		if (string.IsNullOrEmpty(id))
		{
			if (model == null)
				model = string.Empty;
			return skins.FirstOrDefault(skin => skin.model == model);
		}
		// Both model and id must match here; a null model matches nothing, since every catalogue
		// entry has a non-null model.
		return skins.FirstOrDefault(skin => skin.model == model && skin.id == id);
	}

	public static Material GetMaterial(CharacterData characterData)
	{
		// A character whose HasCustomTexture is false, or whose custom texture is empty, falls
		// through to a default chosen by clan first and then gender, so a Darkness clan member
		// gets MonsterMan whatever the gender.
		var texture = characterData.HasCustomTexture ? characterData.Texture : string.Empty;
		if (texture == string.Empty)
		{
			if (characterData.clan == Clan.Darkness)
			{
				texture = "MonsterMan";
			}
			else if (characterData.gender == Gender.Female)
			{
				texture = "warrior_female_ordinary";
			}
			else
			{
				texture = "warrior_plain";
			}
		}
		// Resources.Load gives null when no asset exists at the path, and the as cast gives null
		// when the asset is not a Material, so callers can receive null.
		return Resources.Load("Materials/" + texture) as Material;
	}

	public static Material GetMaterial(string id)
	{
		// Same load by a raw id with no default applied, so an unknown id gives null.
		return Resources.Load("Materials/" + id) as Material;
	}

	public static Perk GetSkinDataAsPerk(string id)
	{
		var perk = new Perk();
		var skin = GetSkin(id);
		// An unknown id logs an error in debug builds and falls back to warrior_plain's name and
		// description, but perk.id below still keeps the requested id.
		if(skin == null)
		{
			if(GameVersion.ShouldDebug())
			{
				Debug.LogError("Skin " + id + " not found!");
			}
			skin = GetSkin("warrior_plain");
		}

		perk.id = id;
		perk.category = Perk.Category.Undefined;
		perk.condition = Perk.Condition.Always;
		// With EffectType.None this perk adds nothing to the stat sums in CombatData, which only
		// ask for specific effect types.
		perk.effectType = Perk.EffectType.None;
		perk.SetDescription(skin.description);
		perk.name = skin.name;
		perk.tier = 1;
		perk.strength = 1f;
		perk.isActive = true;
		return perk;
	}

	/// <summary>
	/// Filters the catalogue for one character. Example: model BasicWarriorFemale with perk pagan
	/// gets the female Money and EpicPoints skins, but not warrior_pagan_warpaint, whose empty
	/// model excludes it, nor warrior_female_pagan_warpaint, which needs proud_in_the_old_ways.
	/// </summary>
	public static List<string> GetAvailableSkinIds(CharacterData character)
	{
		var list = new List<string>();
		for (int iSkin = 0; iSkin < skins.Length; iSkin++)
		{
			if (skins[iSkin].requirementType == CharacterSkin.RequirementType.Unallowed)
				continue;
			if (skins[iSkin].requirementType == CharacterSkin.RequirementType.Perk && !character.perks.Contains(skins[iSkin].requirementId))
				continue;
			// Skins with an empty model fit only characters that have no model or whose model
			// equals basicwarrior when case is ignored.
			if (skins[iSkin].model == string.Empty && !string.IsNullOrEmpty(character.model) && character.model.ToLower() != "basicwarrior")
				continue;
			// Model-specific skins need an exact, case-sensitive model match, unlike the lowercase
			// check above.
			if (skins[iSkin].model != string.Empty && skins[iSkin].model != character.model)
				continue;

			list.Add(skins[iSkin].id);
		}
		return list;
	}

}
