/*
 * Describes what a hunt pays out. HuntReward holds the base money, glory, display names and trophy
 * id for one kind of reward, and HuntRewardContainer pairs it with a count and a weight. The
 * container scales the base values by the count and by perk bonuses read from the current
 * character data, and builds the one-line text shown for the reward.
 */
using UnityEngine;

public class HuntRewardContainer
{
    public HuntReward baseReward;
    public int count = 1;
    public int weight = 1;

    public HuntRewardContainer(HuntReward reward, int count, int weight)
    {
        this.baseReward = reward;
        this.count = count;
        this.weight = weight;
    }

    /// <summary>
    /// Returns the final money reward after applying perks.
    /// </summary>
    public int GetRewardMoney()
    {
        // The multiplier is 1 plus the strongest Money effect from perks plus the strongest from
        // home upgrades; e.g. base 100, count 3 and bonuses of 0.2 and 0.1 give 100 * 3 * 1.3 =
        // 390.
        float mult = 1.0f + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().perks)
                          + Perk.GetMaximumEffectStrength(Perk.EffectType.Money, Player.GetCharacterData().homeUpgrades);
        return Mathf.RoundToInt(this.baseReward.money * this.count * mult);
    }

    public int GetRewardGlory()
    {
        // Glory also adds the strongest equipment perk effect, which the money bonus does not
        // include.
        float mult = 1.0f + Perk.GetMaximumEffectStrength(Perk.EffectType.AllGlory, Player.GetCharacterData().perks)
                          + Perk.GetMaximumEffectStrength(Perk.EffectType.AllGlory, Player.GetCharacterData().homeUpgrades)
                          + Perk.GetMaximumEffectStrength(Perk.EffectType.AllGlory, Player.GetCharacterData().equipmentPerks);

        return Mathf.RoundToInt(this.baseReward.glory * this.count * mult);
    }

    public string ToString()
    {
        // A count below 1 yields empty text.
        if (this.count < 1) return string.Empty;
        
        if(this.count == 1)
        {
            return this.baseReward.nameSingle + " - " + (this.baseReward.money > 0 ? "$"+GetRewardMoney() : string.Empty) + (this.baseReward.glory > 0 ? " +"+GetRewardGlory()+" Glory" : string.Empty);
        } else
        {
            int cashReward = GetRewardMoney() ;
            int gloryReward = GetRewardGlory() ;

            return this.count + " " + this.baseReward.namePlural + " - " + (cashReward > 0 ? "$"+ cashReward : string.Empty) + (gloryReward > 0 ? " +"+ gloryReward +" Glory" : string.Empty);
        }
    }
}

/// <summary>
/// Specifies a reward for completing a hunt, and what amount.
/// </summary>
public class HuntReward
{
    public int money = 0;
    public int glory = 0;
    public string nameSingle = "animal";
    public string namePlural = "animals";
    public string trophyId = "animal";

    public HuntReward()
    {

    }

    public HuntReward(string name, string namePlural, int money, int glory, string trophyId)
    {
        this.namePlural = namePlural;
        this.nameSingle = name;
        this.money = money;
        this.glory = glory;
        this.trophyId = trophyId;
    }
}
