/*
 * Static leveling rules: cumulative experience thresholds, per-fight experience scaled by level
 * gap, and a level-up check; any data version above 1 uses the V2 constants.
 */
using UnityEngine;

public static class Experience
{
    public const int levelMultiplyerV1 = 190;
    public const int combatBaseV1 = 180;

    public const int levelMultiplyerV2 = 150;
    public const int combatBaseV2 = 200;

    public const float levelDifferenceFactor = 0.1f;
    public const float minLevelDiff = 0.25f;

    public const int levelCap = 18;

    public static int GetExpForLevel(int level, int dataVersion)
    {
        int levelMultiplyer = levelMultiplyerV1;
        if (dataVersion > 1)
            levelMultiplyer = levelMultiplyerV2;

        // Cumulative totals: under V2, level 2 needs 300, level 3 needs 900, and level 1 needs 0.
        return (level - 1) * level * levelMultiplyer;
    }

    public static int GetExpForNextLevel(int currentLevel, int dataVersion)
    {
        return GetExpForLevel(currentLevel + 1, dataVersion);
    }

    public static int GetCombatExperience(CharacterData character, CharacterData opponent, int dataVersion)
    {
        int combatBase = combatBaseV1;
        if (dataVersion > 1)
            combatBase = combatBaseV2;
        // Each level of gap shifts the base by 10%: under V2, an opponent 3 levels higher gives
        // 260, and 8 or more levels lower floors at 0.25, which gives 50.
        return Mathf.RoundToInt(combatBase * Mathf.Max(minLevelDiff, (1f + (opponent.level - character.level) * levelDifferenceFactor)));
    }

    public static bool CanLevelUp(CareerData career, CharacterData character)
    {
        if (character.level >= levelCap)
            return false;

        return (GetExpForNextLevel(character.level, career.version) > 0 && career.experience >= (GetExpForNextLevel(character.level, career.version)));
    }

}
