/*
 * Holds one character's saved state: identity, perk ids, owned and selected equipment ids, home
 * upgrades and the clan, religion and personality that some perks set. AddPerk and AddHomeUpgrade
 * apply perk side effects and home slot conflicts, and the loaders send their data through them.
 * Home upgrades live as Perk objects that are not serialized, next to a serialized id list, so
 * each loader rebuilds the objects from the ids. Sources are the current save object, a named
 * serializable, legacy per-field keys, or a '|' and ';' delimited string. Equipment perks are
 * derived from selectedEquipment by SetEquipmentPerks, which must run again whenever the selection
 * changes.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

[Serializable]
public class CharacterData
{
    public const string defaultWeapon = "basicsword";
    public const string defaultShield = "basicshield";
    public const string defaultSkinMale = "warrior_plain";
    public const string defaultSkinFemale = "warrior_female_ordinary";
    public const string defaultHairFemale = "hair_ponytail_blond";

    /// <summary>
    /// A home perk id is split on '_' and its second segment names the building slot that
    /// AddHomeUpgrade checks for conflicts.
    /// </summary>
    private static readonly char[] perkIdSeparator = { '_' };

    public int id;
    public string name;
    public List<string> perks;
    public int level;
    public List<string> equipment;
    public List<string> selectedEquipment;

    /// <summary>
    /// Rebuilt from selectedEquipment by SetEquipmentPerks; it is not saved.
    /// </summary>
    [NonSerialized] public List<Perk> equipmentPerks;
    /// <summary>
    /// Only homeUpgradesIds is saved; AddHomeUpgrade and ClearHomeUpgrades change both lists
    /// together so the ids match the Perk objects.
    /// </summary>
    [NonSerialized] public List<Perk> homeUpgrades;
    [SerializeField] private List<string> homeUpgradesIds;

    /// <summary>
    /// Null or empty means no chosen skin, and Texture then falls back to a default for the gender.
    /// </summary>
    [SerializeField] private string _texture;
    public string model = string.Empty;

    public int aging;
    public int wounds = 0;
    public List<string> availableSkins;
    public Gender gender = Gender.Male;
    public bool isAlive;

    public Clan clan;
    public Religion religion;
    public Personality personality;

    /// <summary>
    /// Every new instance already owns the default shield and weapon, including the ones the
    /// loaders build, but selects nothing.
    /// </summary>
    public CharacterData()
    {
        perks = new List<string>();
        equipment = new List<string>();
        equipment.Add(defaultShield);
        equipment.Add(defaultWeapon);
        selectedEquipment = new List<string>();
        availableSkins = new List<string>();
        equipmentPerks = new List<Perk>();
        homeUpgrades = new List<Perk>();
        homeUpgradesIds = new List<string>();
    }

    public string Texture
    {
        get
        {
            // With no stored texture, Female gets defaultSkinFemale and Male gets defaultSkinMale;
            // any other gender value returns the stored empty value.
            if (string.IsNullOrEmpty(_texture))
            {
                if (gender == Gender.Female)
                    return defaultSkinFemale;
                if (gender == Gender.Male)
                    return defaultSkinMale;
            }
            return _texture;
        }
        set
        {
            _texture = value;
        }
    }

    public string texture { get { return Texture; } set { Texture = value; } }

    /// <summary>
    /// Tells an explicitly stored skin apart from the gender default, which the Texture getter
    /// hides.
    /// </summary>
    public bool HasCustomTexture { get { return !string.IsNullOrEmpty(_texture); } }

    /// <summary>
    /// Levels up to 3 give tier 1, 4 to 7 tier 2, 8 to 12 tier 3, and anything higher tier 4. For
    /// example, level 7 gives 2 and level 13 gives 4; zero or negative levels give 1.
    /// </summary>
    public int Tier
    {
        get
        {
            if (level <= 3)
                return 1;
            if (level <= 7)
                return 2;
            if (level <= 12)
                return 3;
            return 4;
        }
    }

    public void AddPerk(string perkId)
    {
        // Side effects run on every call, even for an id already held, so a later clan, religion
        // or personality perk overwrites an earlier one and each "weak_hearted" call adds another
        // wound.
        if (perkId == "elk_clan")
            clan = Clan.Elk;
        else if (perkId == "eagle_clan")
            clan = Clan.Eagle;
        else if (perkId == "darkness_clan")
            clan = Clan.Darkness;
        else if (perkId == "bear_clan")
            clan = Clan.Bear;
        else if (perkId == "clanless")
            clan = Clan.Clanless;
        else if (perkId == "foreigner")
            clan = Clan.Foreigner;
        else if (perkId == "christian")
            religion = Religion.Christian;
        else if (perkId == "pagan")
            religion = Religion.Pagan;
        else if (perkId == "worldly")
            religion = Religion.Worldly;
        else if (perkId == "openminded")
            personality = Personality.OpenMinded;
        else if (perkId == "conservative")
            personality = Personality.Conservative;
        else if (perkId == "organized")
            personality = Personality.Organized;
        else if (perkId == "impulsive")
            personality = Personality.Impulsive;
        else if (perkId == "social")
            personality = Personality.Social;
        else if (perkId == "loner")
            personality = Personality.Loner;
        else if (perkId == "friendly")
            personality = Personality.Friendly;
        else if (perkId == "selfish")
            personality = Personality.Selfish;
        else if (perkId == "stable")
            personality = Personality.Stable;
        else if (perkId == "moody")
            personality = Personality.Moody;
        else if (perkId == "weak_hearted")
            wounds++;

        // The id is stored once, but the side effects above have already run.
        if (!perks.Contains(perkId))
            perks.Add(perkId);
    }

    public void AddHomeUpgrade(Perk homeUpgrade)
    {
        // An upgrade whose id is already present is ignored, whatever its tier.
        if (homeUpgrades.Any(building => building.id == homeUpgrade.id))
            return;

        // A null slot means the id has fewer than two segments, so the upgrade conflicts with
        // nothing and is simply added.
        string buildingSlotId = GetHomePerkBuildingSlotId(homeUpgrade.id);
        if (buildingSlotId != null)
        {
            for (int i = 0; i < homeUpgrades.Count; i++)
            {
                string buildingOtherSlotId = GetHomePerkBuildingSlotId(homeUpgrades[i].id);
                if (buildingOtherSlotId != null && buildingOtherSlotId == buildingSlotId)
                {
                    Perk otherPerk = homeUpgrades[i];
                    // A lower tier, or any Personality upgrade, is refused when the slot is taken.
                    // An equal or higher tier replaces the occupant, so a tier 2 upgrade pushes
                    // out a tier 1 or tier 2 one in the same slot.
                    if (homeUpgrade.tier < otherPerk.tier || homeUpgrade.effectType == Perk.EffectType.Personality)
                        return;

                    homeUpgrades.RemoveAt(i);
                    homeUpgradesIds.Remove(otherPerk.id);
                    // Steps back after RemoveAt so the element shifted into index i is still
                    // checked.
                    i--;
                }
            }
        }

        // Loaders replay ids already in this list, so the guard keeps each id listed once.
        if (!homeUpgradesIds.Contains(homeUpgrade.id))
            homeUpgradesIds.Add(homeUpgrade.id);

        homeUpgrades.Add(homeUpgrade);
    }

    private string GetHomePerkBuildingSlotId(string perkId)
    {
        // Empty segments are dropped, so "a_b_c" gives "b", while "a" and "_a" both give null.
        string[] split = perkId.Split(perkIdSeparator, StringSplitOptions.RemoveEmptyEntries);
        return split.Length <= 1 ? null : split[1];
    }

    /// <summary>
    /// Rebuilds selectedEquipment from owned equipment, keeping one item for each slot and subslot
    /// pair. Null entries are removed from equipment itself. Ids without a gendered prefab or
    /// Equipment component are skipped, and so are beards for female characters.
    /// </summary>
    public void AutoSelectEquipment()
    {
        selectedEquipment.Clear();

        GameObject gearPrefab;
        Equipment gear = null;
        List<Equipment> finalQueue = new List<Equipment>();
        bool skipGear = false;

        for (int k = 0; k < equipment.Count; k++)
        {
            if (equipment[k] == null)
            {
                equipment.RemoveAt(k);
                k--;
            }
            else
            {
                // Reset for each item, so a skip decided for one item does not carry over to the
                // next.
                skipGear = false;
                gearPrefab = CharacterFactory.GetEquipment(equipment[k], false, gender == Gender.Female);

                if (gearPrefab)
                    gear = gearPrefab.GetComponent<Equipment>();

                if (!gearPrefab || !gear)
                    continue;

                if (gear.slot == Equipment.Slot.Beard && gender == Gender.Female)
                    continue;

                // An Equipment component already queued is not queued again.
                if (!finalQueue.Contains(gear))
                {
                    for (int j = 0; j < finalQueue.Count; j++)
                    {
                        // Equal priority is not skipped; it falls through to removal, so on a tie
                        // the item later in equipment wins.
                        if (gear.slot == finalQueue[j].slot && gear.subslot == finalQueue[j].subslot)
                        {
                            // Skip current item if its priority is lower
                            if (gear.priority < finalQueue[j].priority)
                            {
                                skipGear = true;
                                break;
                            }

                            // We have higher priority gear - remove the lower one
                            finalQueue.RemoveAt(j);
                            j--;
                        }
                    }

                    if (!skipGear)
                        finalQueue.Add(gear);
                }
            }
        }

        // The selection keeps the order of finalQueue, which follows equipment order apart from
        // the replacements.
        for (int m = 0; m < finalQueue.Count; m++)
            selectedEquipment.Add(finalQueue[m].id);

        // Must follow the rebuild so equipmentPerks matches the new selection.
        SetEquipmentPerks();
    }

    public static CharacterData LoadSyncV2()
    {
        // With no stored character, a fresh default one is used.
        CharacterData characterData = SaveManager.Instance.LocalSave.characterData ?? new CharacterData();
        // Iterates a copy because AddHomeUpgrade removes superseded ids from homeUpgradesIds while
        // the loop runs. Ids that Perk.Get cannot resolve stay in the id list but get no Perk
        // object.
        var homeUpgradesIdsCopy = new List<string>(characterData.homeUpgradesIds);
        foreach (string homeUpgradeId in homeUpgradesIdsCopy)
        {
            Perk homeUpgrade = Perk.Get(homeUpgradeId);
            if (homeUpgrade != null)
                characterData.AddHomeUpgrade(homeUpgrade);
        }
        return characterData;
    }

    public static CharacterData LoadSyncV1()
    {
        // Same rebuild as LoadSyncV2, but reads the object saved under the "Character" key.
        CharacterData characterData = SaveManager.Instance.GetSerializable<CharacterData>("Character") ?? new CharacterData();

        var homeUpgradesIdsCopy = new List<string>(characterData.homeUpgradesIds);

        foreach (string homeUpgradeId in homeUpgradesIdsCopy)
        {
            Perk homeUpgrade = Perk.Get(homeUpgradeId);
            if (homeUpgrade != null)
                characterData.AddHomeUpgrade(homeUpgrade);
        }

        return characterData;
    }

    public void ClearHomeUpgrades()
    {
        homeUpgradesIds.Clear();
        homeUpgrades.Clear();
    }

    public static CharacterData GetLegacy(SaveManagers.SaveManagerLegacy saveManager)
    {
        CharacterData characterData = new CharacterData();

        // Each list key holds ';' separated ids. Empty entries are dropped and duplicates skipped,
        // on top of the default shield and weapon from the constructor.
        string[] values = saveManager.GetString("character_equipment").Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < values.Length; i++)
        {
            if (!characterData.equipment.Contains(values[i]))
                characterData.equipment.Add(values[i]);
        }

        values = saveManager.GetString("character_selectedequipment").Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < values.Length; i++)
        {
            if (!characterData.selectedEquipment.Contains(values[i]))
                characterData.selectedEquipment.Add(values[i]);
        }

        characterData.id = saveManager.GetInt("character_id");
        characterData.wounds = saveManager.GetInt("character_wounds");
        characterData.aging = saveManager.GetInt("character_aging");
        characterData.level = saveManager.GetInt("character_level");
        characterData.model = saveManager.GetString("character_model");
        characterData.name = saveManager.GetString("character_name");

        values = saveManager.GetString("character_availableskins").Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < values.Length; i++)
        {
            if (!characterData.availableSkins.Contains(values[i]))
                characterData.availableSkins.Add(values[i]);
        }

        values = saveManager.GetString("character_perks").Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < values.Length; i++)
        {
            // Perks go through AddPerk so clan, religion and personality get set from them.
            if (!characterData.perks.Contains(values[i]))
                characterData.AddPerk(values[i]);
        }
        // The saved wounds already count the weak heart's wound that AddPerk gives again.
        characterData.wounds = saveManager.GetInt("character_wounds");

        // An empty stored string keeps the gender default skin.
        characterData.Texture = saveManager.GetString("character_texture");
        characterData.isAlive = saveManager.GetBool("character_isalive");

        values = saveManager.GetString("character_homeupgrades").Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);

        for (int i = 0; i < values.Length; i++)
        {
            // Going through AddHomeUpgrade applies the slot and tier rules to legacy data too; ids
            // that Perk.Get cannot resolve are dropped.
            if (!characterData.homeUpgrades.Any(building => building.id == values[i]) && Perk.Get(values[i]) != null)
                characterData.AddHomeUpgrade(Perk.Get(values[i]));
        }

        if (saveManager.HasInt("character_gender"))
        {
            // A stored 2 means Female; any other value, or a missing key, gives Male.
            int gender = saveManager.GetInt("character_gender");
            if (gender == 2)
                characterData.gender = Gender.Female;
            else
                characterData.gender = Gender.Male;
        }
        else
        {
            characterData.gender = Gender.Male;
        }

        // Derives equipmentPerks from the loaded selection.
        characterData.SetEquipmentPerks();

        return characterData;
    }

    /// <summary>
    /// Makes sure the default weapon and shield, plus the default hair for female characters, are
    /// both owned and selected. Items are appended and nothing already selected is removed, so the
    /// selection may end up with more than one item for a slot.
    /// </summary>
    internal void SelectBasicEquipment()
    {
        if (!equipment.Contains(defaultWeapon))
            equipment.Add(defaultWeapon);

        if (!selectedEquipment.Contains(defaultWeapon))
            selectedEquipment.Add(defaultWeapon);

        if (!equipment.Contains(defaultShield))
            equipment.Add(defaultShield);

        if (!selectedEquipment.Contains(defaultShield))
            selectedEquipment.Add(defaultShield);

        if (gender == Gender.Female)
        {
            if (!equipment.Contains(defaultHairFemale))
                equipment.Add(defaultHairFemale);

            if (!selectedEquipment.Contains(defaultHairFemale))
                selectedEquipment.Add(defaultHairFemale);
        }
    }

    /// <summary>
    /// Creates CharacterData from a string that contains serialized character data.
    /// </summary>
    /// <param name="dataString">The string.</param>
    public static CharacterData MakeFromString(string dataString)
    {
        // Null or empty input is logged as an error and yields a default character.
        if (string.IsNullOrEmpty(dataString))
        {
            Debug.LogError("MakeFromString dataString: " + dataString);
            return new CharacterData();
        }

        CharacterData characterData = new CharacterData();

        // Top-level fields are split on '|' in fixed order: id, aging, wounds, name, skins,
        // equipment, perks, selected equipment, level, model, texture, alive, home upgrades,
        // gender. Each field is read only when present, so a shorter string such as "5|2|0|Ann"
        // sets id 5, aging 2, wounds 0 and the name, and leaves the rest at defaults.
        string[] values = dataString.Split(separatorLevel1);

        if (values.Length > 0)
            int.TryParse(values[0], out characterData.id);

        if (values.Length > 1)
            int.TryParse(values[1], out characterData.aging);

        if (values.Length > 2)
            int.TryParse(values[2], out characterData.wounds);

        if (values.Length > 3)
            characterData.name = values[3];

        string[] split;

        if (values.Length > 4)
        {
            split = values[4].Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
                characterData.availableSkins.Add(split[i]);
        }

        if (values.Length > 5)
        {
            split = values[5].Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
            {
                if (!characterData.equipment.Contains(split[i]))
                    characterData.equipment.Add(split[i]);
            }
        }

        if (values.Length > 6)
        {
            split = values[6].Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
                characterData.AddPerk(split[i]);
            // The saved wounds already count the weak heart's wound that AddPerk gives again.
            int.TryParse(values[2], out characterData.wounds);
        }

        if (values.Length > 7)
        {
            split = values[7].Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
                characterData.selectedEquipment.Add(split[i]);
        }

        if (values.Length > 8)
            int.TryParse(values[8], out characterData.level);

        if (values.Length > 9)
            characterData.model = values[9];

        if (values.Length > 10)
            characterData.Texture = values[10];

        if (values.Length > 11)
        {
            // Only the exact text "1" marks the character alive.
            if (values[11] == "1")
                characterData.isAlive = true;
            else
                characterData.isAlive = false;
        }

        if (values.Length > 12)
        {
            split = values[12].Split(new[] { separatorLevel2 }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < split.Length; i++)
            {
                if (Perk.Get(split[i]) != null)
                    characterData.AddHomeUpgrade(Perk.Get(split[i]));
            }
        }

        if (values.Length > 13)
        {
            // A failed parse sets 0, which maps to Male just like any value other than 2.
            int gender = 1;
            int.TryParse(values[13], out gender);
            if (gender == 2)
                characterData.gender = Gender.Female;
            else
                characterData.gender = Gender.Male;
        }

        return characterData;
    }

    public static CharacterData GetByIdLegacy(string saveId, SaveManagers.SaveManagerLegacy saveManager)
    {
        // The key joins savePrefix and the id, so id "3" reads "characterdata-3".
        return MakeFromString(saveManager.GetString(savePrefix + saveId));
    }

    public void SetEquipmentPerks()
    {
        // Clears first so repeated calls never stack duplicates.
        equipmentPerks.Clear();

        for (int i = 0; i < selectedEquipment.Count; i++)
        {
            Perk equipmentPerk = Equipment.GetEquipmentPerk(selectedEquipment[i]);
            // Null perks and Personality perks are left out, and the order follows
            // selectedEquipment.
            if (equipmentPerk != null && equipmentPerk.effectType != Perk.EffectType.Personality)
                equipmentPerks.Add(Equipment.GetEquipmentPerk(selectedEquipment[i]));
        }
    }

    /// <summary>
    /// Returns the perk of the first selected item in the slot, Personality perks included, or null
    /// when no selected item uses that slot.
    /// </summary>
    public Perk GetEquipmentPerkForSlot(Equipment.Slot slot)
    {
        for (int i = 0; i < selectedEquipment.Count; i++)
        {
            if (Equipment.GetSlot(selectedEquipment[i]) == slot)
                return Equipment.GetEquipmentPerk(selectedEquipment[i]);
        }

        return null;
    }

    /// <summary>
    /// Removes every selected item in the slot but leaves it owned in equipment; equipmentPerks
    /// changes only when SetEquipmentPerks runs.
    /// </summary>
    public void Unequip(Equipment.Slot slot)
    {
        for (int i = 0; i < selectedEquipment.Count; i++)
        {
            if (Equipment.GetSlot(selectedEquipment[i]) == slot)
            {
                selectedEquipment.RemoveAt(i);
                i--;
            }
        }
    }

    /// <summary>
    /// '|' separates top-level fields in MakeFromString, and ';' separates ids inside list fields;
    /// CharacterMemory uses ';' for its field format too.
    /// </summary>
    public const char separatorLevel1 = '|';
    public const char separatorLevel2 = ';';
    public const string savePrefix = "characterdata-";
}
