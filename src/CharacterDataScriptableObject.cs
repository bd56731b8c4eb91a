/*
 * Keeps a character's data and its home-upgrade ids as an asset. Get loads one from Resources at a
 * path built from the character id, and Create wraps data in memory. GetCharacter returns the
 * stored object after rebuilding its derived perks.
 */
using System.Collections.Generic;
using UnityEngine;

public class CharacterDataScriptableObject : ScriptableObject
{
	[SerializeField]
	private CharacterData character;

	[SerializeField]
	private string[] homeUpgradeIds;

	public static CharacterDataScriptableObject Get(CharacterData character)
	{
		return Resources.Load<CharacterDataScriptableObject>(AdventureFactory.GetCharacterResourcePath(character.id));
	}

	public static CharacterDataScriptableObject Create(CharacterData character)
	{
		CharacterDataScriptableObject asset = CreateInstance<CharacterDataScriptableObject>();
		asset.character = character;
		return asset;
	}

	public CharacterData GetCharacter()
	{
		// The list is rebuilt from homeUpgradeIds on every call, so repeated calls do not pile up
		// duplicates.
		character.homeUpgrades = new List<Perk>();
		if (homeUpgradeIds != null)
		{
			for (int i = 0; i < homeUpgradeIds.Length; i++)
			{
				character.AddHomeUpgrade(Perk.Get(homeUpgradeIds[i]));
			}
		}
		character.SetEquipmentPerks();
		// A female character with no model gets a default one.
		if (character.gender == Gender.Female && string.IsNullOrEmpty(character.model))
		{
			character.model = "BasicWarriorFemale";
		}
		return character;
	}

	public void Save(CharacterData character)
	{
	}
}
