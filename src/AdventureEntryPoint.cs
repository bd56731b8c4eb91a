/*
 * Holds one way into an adventure and decides, through RequirementsMet, whether the current player
 * may take it. RequirementsMet reads the character data (level, gender, perks, home upgrades,
 * equipment perks) and the career data (tags, choices, memories, money, adventures already
 * played). It checks these against paired requirement and exclusion fields. A zero, None or empty
 * value turns its check off. The checks run in a fixed order and the method returns false at the
 * first one that fails.
 */
using UnityEngine;
using System;
using System.Linq;
using PathologicalGames;

[System.Serializable]
public class AdventureEntryPoint {
    /// <summary>
    /// Also looked up in the career's adventure list, so a non-repeatable entry is refused once
    /// this id appears there.
    /// </summary>
    public int id = 0;
    public string adventureName = string.Empty;
    public int weight = 0;
    public int screenId = 0;
    public int giverId = 0;
    public Adventure.Tag requirementTag = Adventure.Tag.None;
    public int requirementChoice = 0;
    public string requirementPerk = string.Empty;
    public string requirementMemory = string.Empty;
    public int requirementMoney = 0;
    public Gender genderSpecific = Gender.Both;
    public Adventure.Tag exclusionTag = Adventure.Tag.None;
    public int exclusionChoice = 0;
    public string exclusionPerk = string.Empty;
    public string exclusionMemory = string.Empty;
    /// <summary>
    /// Level bounds are inclusive and each is ignored when 0; for example, minLevel 3 with maxLevel
    /// 5 lets only levels 3 to 5 through.
    /// </summary>
    public int minLevel = 0;
    public int maxLevel = 0;
    public bool repeatable = false;

    public bool RequirementsMet() {
        if ( minLevel > 0 && Player.GetCharacterData().level < minLevel  ) {
            return false;
        }
        if( maxLevel > 0 && Player.GetCharacterData().level > maxLevel ) {
            return false;
        }

        if ( genderSpecific != Gender.Both &&
        Player.GetCharacterData().gender != genderSpecific ) {
            return false;
        }

        // The perk counts as held if its id is in the character's perks, any home upgrade id or
        // any equipment perk id; it is refused only when all three miss.
        if ( requirementPerk != string.Empty ) {
            Perk perk = Perk.Get( requirementPerk );
            if ( 
                !Player.GetCharacterData().perks.Contains( requirementPerk ) &&
                 !Player.GetCharacterData().homeUpgrades.Any( building => building.id == requirementPerk ) &&
                !Player.GetCharacterData().equipmentPerks.Any( equipment => equipment.id == requirementPerk ) 
                ) {
                return false;
            }
        }

        if ( requirementTag != Adventure.Tag.None &&
        !Player.GetCareerData().tags.Contains( requirementTag ) ) {
            return false;
        }
        if ( requirementChoice > 0 &&
        !Player.GetCareerData().choices.Contains( requirementChoice ) ) {
            return false;
        }

        if ( requirementMemory != string.Empty ) {
            // Count form: the text after the last underscore is read as a number, so a value
            // ending in "_3" needs at least three memories equal to "THICKWOOD_MAP_ADD".
            if( requirementMemory.Contains("THICKWOOD_MAP_COUNT_") ) {
                int number = -1;
                int count = 0;
                string[] values = requirementMemory.Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
                // If the suffix is not a number, TryParse leaves number at 0, counting is skipped
                // and the check below lets the entry through.
                if ( int.TryParse( values[values.Length - 1], out number ) ) {
                    for ( int i = 0; i < Player.GetCareerData().memories.Count; i++ ) {
                        if ( Player.GetCareerData().memories[i] == "THICKWOOD_MAP_ADD" ) {
                            count++;
                        }
                    }
                }
                // A number of 0 or less never blocks the entry.
                if ( number > 0 && count < number ) {
                    return false;
                }
            }
            else if (!Player.GetCareerData().memories.Contains(requirementMemory)) {
                return false;
            }
        }

        if ( requirementMoney > 0 &&
        Player.GetCareerData().money < requirementMoney ) {
            return false;
        }

        // Mirrors the perk requirement: holding the perk in any one of the three collections is
        // enough to refuse the entry.
        if ( !string.IsNullOrEmpty( exclusionPerk ) ) {
            Perk perk = Perk.Get( exclusionPerk );
            if ( 
                Player.GetCharacterData().perks.Contains( exclusionPerk ) ||
                Player.GetCharacterData().homeUpgrades.Any( building => building.id == exclusionPerk ) ||
                Player.GetCharacterData().equipmentPerks.Any( equipment => equipment.id == exclusionPerk ) 
                ) {
                return false;
            }
        }

        if ( exclusionTag != Adventure.Tag.None &&
        Player.GetCareerData().tags.Contains( exclusionTag ) ) {
            return false;
        }
        if ( exclusionChoice > 0 &&
        Player.GetCareerData().choices.Contains( exclusionChoice ) ) {
            return false;
        }
        
        if ( exclusionMemory != string.Empty ) {
            // Count form again, but the test is reversed.
            if( exclusionMemory.Contains( "THICKWOOD_MAP_COUNT_" ) ) {
                int number = -1;
                int count = 0;
                string[] values = exclusionMemory.Split( new char[] { '_' }, StringSplitOptions.RemoveEmptyEntries );
                if ( int.TryParse( values[values.Length - 1], out number ) ) {
                    for ( int i = 0; i < Player.GetCareerData().memories.Count; i++ ) {
                        if ( Player.GetCareerData().memories[i] == "THICKWOOD_MAP_ADD" ) {
                            count++;
                        }
                    }
                }
                // Refuses once the count reaches the number; for example, a suffix of 2 with two
                // map memories fails here, while the same value as a requirement would pass.
                if ( number > 0 && count >= number ) {
                    return false;
                }
            }
            else if (Player.GetCareerData().memories.Contains(exclusionMemory)) {
                return false;
            }
        }

        if ( !repeatable && Player.GetCareerData().adventures.Contains( id ) ) {
            return false;
        }
        return true;
    }
}
