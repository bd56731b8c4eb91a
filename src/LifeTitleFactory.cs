/*
 * Picks an epithet and a glory award for a finished career. The public GetTitle overload turns
 * away careers whose glory level is zero or below. Otherwise it scores seventeen motivation tags
 * from the career's tags, the adventure manager's last choice, home upgrades, perks and one
 * memory, and keeps the highest-scoring tag. That tag and the glory level go to the second
 * GetTitle overload, which maps them to a fixed title string and glory value. The title is then
 * run through TokenReplacer with the character's gender. The private TitleContainer class holds a
 * separate weighted model: each candidate title sums matches against tags, memories, perks, kills
 * and money, then divides by how many sources it lists.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds no state. Every call builds its lookup tables afresh, so one instance can serve any number
/// of calls without one call affecting another.
/// </summary>
public class LifeTitleFactory {

    public LifeTitleFactory() {}
    
    /// <summary>
    /// Builds motivation scores in several additive passes, then picks the winner and delegates the
    /// wording to the tier-based overload below. Order of the passes does not change the totals
    /// because every step only adds or subtracts. Only the final pick depends on all of them having
    /// run.
    /// </summary>
    public LifeTitle GetTitle(CareerData career, CharacterData character)
    {
        // Zero or negative glory levels end here with no glory award. As a result the second
        // overload is only ever reached from this method with a tier of 1 or more.
        if (Glory.GetGloryLevel(career.glory) <= 0)
            return new LifeTitle("the Mundane", 0);

        // One entry per motivation. Only these keys are ever scored, and any tag without a key
        // here is skipped by the ContainsKey checks below. Scores start at zero and can go
        // negative through the negative crossovers.
        Dictionary<Adventure.Tag, float> scores = new Dictionary<Adventure.Tag, float>
        {
            { Adventure.Tag.MotivationChristian, 0 },
            { Adventure.Tag.MotivationClanBear, 0 },
            { Adventure.Tag.MotivationClanEagle, 0 },
            { Adventure.Tag.MotivationClanElk, 0 },
            { Adventure.Tag.MotivationClanless, 0 },
            { Adventure.Tag.MotivationCompassion, 0 },
            { Adventure.Tag.MotivationFamily, 0 },
            { Adventure.Tag.MotivationGlory, 0 },
            { Adventure.Tag.MotivationHonor, 0 },
            { Adventure.Tag.MotivationPagan, 0 },
            { Adventure.Tag.MotivationPower, 0 },
            { Adventure.Tag.MotivationPride, 0 },
            { Adventure.Tag.MotivationRomance, 0 },
            { Adventure.Tag.MotivationSpite, 0 },
            { Adventure.Tag.MotivationSurvival, 0 },
            { Adventure.Tag.MotivationWealth, 0 },
            { Adventure.Tag.MotivationWorldly, 0 }
        };

        // Scale only the home-upgrade, perk and memory bonuses further down; tag counts and
        // crossovers ignore these values. For example, the for_romance perk adds 2.0 × 3 = 6,
        // while for_glory adds only 0.35 × 2 = 0.7.
        Dictionary<Adventure.Tag, float> multipliers = new Dictionary<Adventure.Tag, float>
        {
            { Adventure.Tag.MotivationChristian, 1.0f },
            { Adventure.Tag.MotivationClanBear, 1.0f },
            { Adventure.Tag.MotivationClanEagle, 1.0f },
            { Adventure.Tag.MotivationClanElk, 1.0f },
            { Adventure.Tag.MotivationClanless, 1.0f },
            { Adventure.Tag.MotivationCompassion, 1.0f },
            { Adventure.Tag.MotivationFamily, 0.75f },
            { Adventure.Tag.MotivationGlory, 0.35f },
            { Adventure.Tag.MotivationHonor, 1.5f },
            { Adventure.Tag.MotivationPagan, 1.0f },
            { Adventure.Tag.MotivationPower, 1.0f },
            { Adventure.Tag.MotivationPride, 1.0f },
            { Adventure.Tag.MotivationRomance, 2.0f },
            { Adventure.Tag.MotivationSpite, 1.25f },
            { Adventure.Tag.MotivationSurvival, 1.0f },
            { Adventure.Tag.MotivationWealth, 0.75f },
            { Adventure.Tag.MotivationWorldly, 1.0f }
        };

        // Maps each motivation to trait tags that hint at it, worth 0.2 per occurrence. A trait
        // can appear under several motivations and then raises all of them. One Arrogant tag adds
        // 0.2 each to ClanEagle, Power and Pride.
        Dictionary<Adventure.Tag, Adventure.Tag[]> positiveCrossovers = new Dictionary<Adventure.Tag, Adventure.Tag[]>()
        {
            {
                Adventure.Tag.MotivationChristian, new Adventure.Tag[]
                {
                    Adventure.Tag.GoodChristian
                }
            },
            { 
                Adventure.Tag.MotivationClanBear, new Adventure.Tag[]
                {
                    Adventure.Tag.Conservative
                } 
            },
            {
                Adventure.Tag.MotivationClanEagle, new Adventure.Tag[]
                {
                    Adventure.Tag.Arrogant
                }
            },
            { 
                Adventure.Tag.MotivationClanElk, new Adventure.Tag[]
                {
                    Adventure.Tag.Brave
                } 
            },
            {
                Adventure.Tag.MotivationClanless, new Adventure.Tag[]
                {
                    Adventure.Tag.Selfish
                }
            },
            {
                Adventure.Tag.MotivationCompassion, new Adventure.Tag[]
                {
                    Adventure.Tag.Altruist
                }
            },
            {
                Adventure.Tag.MotivationFamily, new Adventure.Tag[]
                {
                    Adventure.Tag.Family
                }
            },
            {
                Adventure.Tag.MotivationGlory, new Adventure.Tag[]
                {
                    Adventure.Tag.Heroic,
                    Adventure.Tag.Impulsive
                }
            },
            {
                Adventure.Tag.MotivationHonor, new Adventure.Tag[]
                {
                    Adventure.Tag.Honor
                }
            },
            {
                Adventure.Tag.MotivationPagan, new Adventure.Tag[]
                {
                    Adventure.Tag.GoodPagan
                }
            },
            {
                Adventure.Tag.MotivationPower, new Adventure.Tag[]
                {
                    Adventure.Tag.Largesse,
                    Adventure.Tag.Chieftain,
                    Adventure.Tag.Arrogant
                }
            },
            {
                Adventure.Tag.MotivationPride, new Adventure.Tag[]
                {
                    Adventure.Tag.Arrogant
                }
            },
            {
                Adventure.Tag.MotivationRomance, new Adventure.Tag[]
                {
                    Adventure.Tag.Married,
                    Adventure.Tag.Soft
                }
            },
            {
                Adventure.Tag.MotivationSpite, new Adventure.Tag[]
                {
                    Adventure.Tag.Cruel,
                    Adventure.Tag.Selfish
                }
            },
            {
                Adventure.Tag.MotivationSurvival, new Adventure.Tag[]
                {
                    Adventure.Tag.Sensible
                }
            },
            {
                Adventure.Tag.MotivationWealth, new Adventure.Tag[]
                {
                    Adventure.Tag.Wealth,
                    Adventure.Tag.FarTravel
                }
            },
            {
                Adventure.Tag.MotivationWorldly, new Adventure.Tag[]
                {
                    Adventure.Tag.OutOfGodsGrace,
                    Adventure.Tag.Unbeliever
                }
            }
        };

        // Tags that count against a motivation, at 0.25 per occurrence. Some lists name rival
        // motivation tags, so a MotivationPagan tag adds 1 to Pagan and takes 0.25 from both
        // Christian and Worldly. An empty array means nothing counts against that motivation. A
        // tag listed twice under one key still counts once, because the IndexOf check only asks
        // whether it is present.
        Dictionary<Adventure.Tag, Adventure.Tag[]> negativeCrossovers = new Dictionary<Adventure.Tag, Adventure.Tag[]>()
        {
            { 
                Adventure.Tag.MotivationChristian, new Adventure.Tag[]
                {
                    Adventure.Tag.OutOfGodsGrace,
                    Adventure.Tag.GoodPagan,
                    Adventure.Tag.MotivationPagan
                }
            },
            {
                Adventure.Tag.MotivationClanBear, new Adventure.Tag[]
                {
                }
            },
            {
                Adventure.Tag.MotivationClanEagle, new Adventure.Tag[]
                {
                    Adventure.Tag.MotivationClanless
                }
            },
            {
                Adventure.Tag.MotivationClanElk, new Adventure.Tag[]
                {
                }
            },
            {
                Adventure.Tag.MotivationClanless, new Adventure.Tag[]
                {
                    Adventure.Tag.MotivationClanEagle
                }
            },
            {
                Adventure.Tag.MotivationCompassion, new Adventure.Tag[]
                {
                    Adventure.Tag.Selfish,
                    Adventure.Tag.Cruel,
                    Adventure.Tag.MotivationSpite
                }
            },
            {
                Adventure.Tag.MotivationFamily, new Adventure.Tag[]
                {
                    Adventure.Tag.Selfish
                }
            },
            {
                Adventure.Tag.MotivationGlory, new Adventure.Tag[]
                {
                    Adventure.Tag.Soft,
                    Adventure.Tag.Sensible
                }
            },
            {
                Adventure.Tag.MotivationHonor, new Adventure.Tag[]
                {
                    Adventure.Tag.Traitor,
                    Adventure.Tag.MotivationSpite,
                    Adventure.Tag.Liar
                }
            },
            {
                Adventure.Tag.MotivationPagan, new Adventure.Tag[]
                {
                    Adventure.Tag.Unbeliever,
                    Adventure.Tag.GoodChristian,
                    Adventure.Tag.MotivationChristian
                }
            },
            {
                Adventure.Tag.MotivationPower, new Adventure.Tag[]
                {
                    Adventure.Tag.Soft,
                    Adventure.Tag.Timid
                }
            },
            {
                Adventure.Tag.MotivationPride, new Adventure.Tag[]
                {
                    Adventure.Tag.Soft,
                    Adventure.Tag.Soft
                }
            },
            {
                Adventure.Tag.MotivationRomance, new Adventure.Tag[]
                {
                    Adventure.Tag.Cruel,
                    Adventure.Tag.Selfish
                }
            },
            {
                Adventure.Tag.MotivationSpite, new Adventure.Tag[]
                {
                    Adventure.Tag.Friendly,
                    Adventure.Tag.Altruist,
                    Adventure.Tag.MotivationCompassion
                }
            },
            {
                Adventure.Tag.MotivationSurvival, new Adventure.Tag[]
                {
                    Adventure.Tag.Heroic,
                    Adventure.Tag.MotivationGlory
                }
            },
            {
                Adventure.Tag.MotivationWealth, new Adventure.Tag[]
                {
                    Adventure.Tag.Altruist
                }
            },
            {
                Adventure.Tag.MotivationWorldly, new Adventure.Tag[]
                {
                    Adventure.Tag.GoodChristian,
                    Adventure.Tag.MotivationChristian,
                    Adventure.Tag.GoodPagan,
                    Adventure.Tag.MotivationPagan
                }
            }
        };

        // Each occurrence counts, so repeated tags in the career add up. Example: career tags
        // [MotivationHonor, Liar] give Honor +1 from the first tag, then −0.25 from Liar through
        // the Honor negative list, ending at 0.75.
        foreach (Adventure.Tag tag in career.tags)
        {
            // Motivation tags score directly here. Trait tags such as Brave or Cruel reach the
            // scores only through the two crossover tables.
            if (scores.ContainsKey(tag))
                scores[tag]++;

            foreach (KeyValuePair<Adventure.Tag, Adventure.Tag[]> pair in positiveCrossovers)
                if (System.Array.IndexOf(pair.Value, tag) >= 0)
                    scores[pair.Key] += 0.2f;

            foreach (KeyValuePair<Adventure.Tag, Adventure.Tag[]> pair in negativeCrossovers)
                if (System.Array.IndexOf(pair.Value, tag) >= 0)
                    scores[pair.Key] -= 0.25f;
        }

        // Double up on tags because 1-tag choices are sadly common
        if (AdventureManager.Instance != null)
        {
            // Read from the AdventureManager singleton only when one exists and has a last choice.
            // Otherwise this boost is skipped and the result rests on the career tags and
            // character bonuses alone.
            if (AdventureManager.Instance.LastChoice != null)
            {
                AdventureChoice lastChoice = AdventureManager.Instance.LastChoice;
                
                // Each tag of the last choice is weighted by (level − 1). Example at level 4 with
                // a MotivationSpite tag: Spite gains 3, and Compassion and Honor, which list
                // MotivationSpite as negative, each lose 3 × 0.25 = 0.75.
                for (int i = 0; i < lastChoice.tags.Length; i++)
                {
                    Adventure.Tag tag = lastChoice.tags[i];

                    // At level 1 the factor is zero, so this whole block changes nothing. Each
                    // further level adds one more full count of the choice's motivation tags.
                    if (scores.ContainsKey(tag))
                        scores[tag]+= (character.level - 1);

                    foreach (KeyValuePair<Adventure.Tag, Adventure.Tag[]> pair in positiveCrossovers)
                        if (System.Array.IndexOf(pair.Value, tag) >= 0)
                            scores[pair.Key] += (character.level - 1) * 0.2f;

                    foreach (KeyValuePair<Adventure.Tag, Adventure.Tag[]> pair in negativeCrossovers)
                        if (System.Array.IndexOf(pair.Value, tag) >= 0)
                            scores[pair.Key] -= (character.level - 1) * 0.25f;
                }
            }
        }

        // Ids are matched by exact string, and each check is independent. A character holding both
        // the level 1 and level 3 Christian upgrades gets 1 + 3 = 4 added to Christian.
        for (int i = 0; i < character.homeUpgrades.Count; i++)
        {
            if (character.homeUpgrades[i].id == "home_worship_christian_1")
                scores[Adventure.Tag.MotivationChristian] += multipliers[Adventure.Tag.MotivationChristian] * 1;
            if (character.homeUpgrades[i].id == "home_worship_christian_2")
                scores[Adventure.Tag.MotivationChristian] += multipliers[Adventure.Tag.MotivationChristian] * 2;
            if (character.homeUpgrades[i].id == "home_worship_christian_3")
                scores[Adventure.Tag.MotivationChristian] += multipliers[Adventure.Tag.MotivationChristian] * 3;

            if (character.homeUpgrades[i].id == "home_worship_pagan_1")
                scores[Adventure.Tag.MotivationPagan] += multipliers[Adventure.Tag.MotivationPagan] * 1;
            if (character.homeUpgrades[i].id == "home_worship_pagan_2")
                scores[Adventure.Tag.MotivationPagan] += multipliers[Adventure.Tag.MotivationPagan] * 2;
            if (character.homeUpgrades[i].id == "home_worship_pagan_3")
                scores[Adventure.Tag.MotivationPagan] += multipliers[Adventure.Tag.MotivationPagan] * 3;

        }

        // Counts toward Power on its own and stacks with for_power, giving 6 with both. The same
        // perk later forces a king title in the second overload, whatever motivation wins.
        if (character.perks.Contains("tribal_king"))
            scores[Adventure.Tag.MotivationPower] += multipliers[Adventure.Tag.MotivationPower] * 3;
        if (character.perks.Contains("for_glory"))
            scores[Adventure.Tag.MotivationGlory] += multipliers[Adventure.Tag.MotivationGlory] * 2;

        if (character.perks.Contains("for_christianity"))
            scores[Adventure.Tag.MotivationChristian] += multipliers[Adventure.Tag.MotivationChristian] * 3;
        if (character.perks.Contains("for_clan_bear"))
            scores[Adventure.Tag.MotivationClanBear] += multipliers[Adventure.Tag.MotivationClanBear] * 3;
        if (character.perks.Contains("for_clan_eagle"))
            scores[Adventure.Tag.MotivationClanEagle] += multipliers[Adventure.Tag.MotivationClanEagle] * 3;
        if (character.perks.Contains("for_clan_elk"))
            scores[Adventure.Tag.MotivationClanElk] += multipliers[Adventure.Tag.MotivationClanElk] * 3;
        if (character.perks.Contains("for_clanless"))
            scores[Adventure.Tag.MotivationClanless] += multipliers[Adventure.Tag.MotivationClanless] * 3;
        if (character.perks.Contains("for_family"))
            scores[Adventure.Tag.MotivationFamily] += multipliers[Adventure.Tag.MotivationFamily] * 3;
        if (character.perks.Contains("for_compassion"))
            scores[Adventure.Tag.MotivationCompassion] += multipliers[Adventure.Tag.MotivationCompassion] * 3;
        if (character.perks.Contains("for_honor"))
            scores[Adventure.Tag.MotivationHonor] += multipliers[Adventure.Tag.MotivationHonor] * 3;
        if (character.perks.Contains("for_paganism"))
            scores[Adventure.Tag.MotivationPagan] += multipliers[Adventure.Tag.MotivationPagan] * 3;
        if (character.perks.Contains("for_power"))
            scores[Adventure.Tag.MotivationPower] += multipliers[Adventure.Tag.MotivationPower] * 3;
        if (character.perks.Contains("for_pride"))
            scores[Adventure.Tag.MotivationPride] += multipliers[Adventure.Tag.MotivationPride] * 3;
        if (character.perks.Contains("for_romance"))
            scores[Adventure.Tag.MotivationRomance] += multipliers[Adventure.Tag.MotivationRomance] * 3;
        if (character.perks.Contains("for_spite"))
            scores[Adventure.Tag.MotivationSpite] += multipliers[Adventure.Tag.MotivationSpite] * 3;
        if (character.perks.Contains("for_survival"))
            scores[Adventure.Tag.MotivationSurvival] += multipliers[Adventure.Tag.MotivationSurvival] * 3;
        if (character.perks.Contains("for_wealth"))
            scores[Adventure.Tag.MotivationWealth] += multipliers[Adventure.Tag.MotivationWealth] * 3;
        if (character.perks.Contains("for_worldly"))
            scores[Adventure.Tag.MotivationWorldly] += multipliers[Adventure.Tag.MotivationWorldly] * 3;

        // A memory string looked up in the career. With the multipliers as set, it adds 4 to the
        // Clanless score.
        if (career.memories.Contains("LYNX_BANNER"))
            scores[Adventure.Tag.MotivationClanless] += multipliers[Adventure.Tag.MotivationWorldly] * 4;

        // Starting at 0 with Nothing means a motivation must score strictly above zero to win. If
        // every score is zero or negative, the result stays Nothing, which becomes "the Mundane"
        // unless the character has tribal_king. On a tie, the entry reached first in the
        // dictionary's enumeration keeps the win, because later equal scores fail the strict
        // comparison.
        Adventure.Tag highestScoreTag = Adventure.Tag.Nothing;
        float highestScore = 0.0f;

        foreach (KeyValuePair<Adventure.Tag, float> scoreEntry in scores)
        {
            if (scoreEntry.Value > highestScore)
            {
                highestScore = scoreEntry.Value;
                highestScoreTag = scoreEntry.Key;
            }
        }

        // Development builds only; reports the winning tag and its score so weightings can be
        // checked against actual careers.
        if (Debug.isDebugBuild)
        {
            Debug.Log("Best fit motivator is " + highestScoreTag + " with " + highestScore + " points.");
        }

        // Passes the glory level rather than the raw glory amount as the tier. The early return
        // above guarantees it is at least 1 here.
        LifeTitle lifeTitle = GetTitle(highestScoreTag, Glory.GetGloryLevel(career.glory), character, career);

        // Titles may carry bracketed tokens such as [King], [Son] or [Man]. The options carry the
        // character's gender so Detokenize can resolve them. The logs on either side show the raw
        // and resolved text when GameVersion.ShouldDebug allows.
        TokenReplacer.Options titleOptions = new TokenReplacer.Options();
        titleOptions.gender = character.gender;

        if (GameVersion.ShouldDebug())
            Debug.Log(lifeTitle.title);

        lifeTitle.title = new TokenReplacer(titleOptions).Detokenize(lifeTitle.title);
        
        if (GameVersion.ShouldDebug())
            Debug.Log(lifeTitle.title);

        return lifeTitle;
    }

    /// <summary>
    /// Maps a motivation and glory tier to a fixed title and glory award. Within each motivation,
    /// tiers 1 to 6 have their own entries and any other tier value falls through to the final
    /// else, the top title worth 10000. Survival is the exception, with a shorter ladder.
    /// </summary>
    public LifeTitle GetTitle(Adventure.Tag motivation, int gloryTier, CharacterData character, CareerData career)
    {
        // Checked before everything else, including the Nothing case. A king therefore always gets
        // a king title worth 2000 glory whatever the tier, and a Nothing motivation yields "the
        // [King]". The [King] token is resolved later by the gender-aware replacer.
        if (character.perks.Contains("tribal_king"))
        {
            LifeTitle lifeTitle = new LifeTitle();

            lifeTitle.glory = 2000;

            if (motivation == Adventure.Tag.MotivationSpite)
                lifeTitle.title = "the Evil [King]";
            else if (motivation == Adventure.Tag.MotivationCompassion)
                lifeTitle.title = "the Good [King]";
            else if (motivation == Adventure.Tag.MotivationChristian)
                lifeTitle.title =  "the Christian [King]";
            else if (motivation == Adventure.Tag.MotivationClanBear)
                lifeTitle.title = "the Bear [King]";
            else if (motivation == Adventure.Tag.MotivationClanEagle)
                lifeTitle.title = "the Eagle [King]";
            else if (motivation == Adventure.Tag.MotivationClanElk)
                lifeTitle.title = "the Elk [King]";
            else if (motivation == Adventure.Tag.MotivationClanless)
                lifeTitle.title = "the Free [King]";
            else if (motivation == Adventure.Tag.MotivationFamily)
                lifeTitle.title = "the Kindred [King]";
            else if (motivation == Adventure.Tag.MotivationGlory)
                lifeTitle.title = "the Glorious [King]";
            else if (motivation == Adventure.Tag.MotivationHonor)
                lifeTitle.title = "the Honorable [King]";
            else if (motivation == Adventure.Tag.MotivationPagan)
                lifeTitle.title = "the Pagan [King]";
            else if (motivation == Adventure.Tag.MotivationPower)
                lifeTitle.title = "the Ambitious [King]";
            else if (motivation == Adventure.Tag.MotivationPride)
                lifeTitle.title = "the Proud [King]";
            else if (motivation == Adventure.Tag.MotivationRomance)
                lifeTitle.title = "the Romantic [King]";
            else if (motivation == Adventure.Tag.MotivationSurvival)
                lifeTitle.title = "the Defender [King]";
            else if (motivation == Adventure.Tag.MotivationWealth)
                lifeTitle.title = "the Silver [King]";
            else if (motivation == Adventure.Tag.MotivationWorldly)
                lifeTitle.title = "the Skeptic [King]";
            else
                lifeTitle.title = "the [King]";

            return lifeTitle;
        }

        // Only reachable here when the first overload found no motivation scoring above zero and
        // the character is not a king.
        if (motivation == Adventure.Tag.Nothing)
            return new LifeTitle("the Mundane", 0);

        if (motivation == Adventure.Tag.MotivationChristian)
        {
            // Glory awards climb 100, 200, 500, 1000, 2000, 5000 and 10000 across the seven rungs.
            // Every motivation ladder below uses the same scale except Survival.
            if (gloryTier == 1)
                return new LifeTitle("the Meek", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Christian", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Pious", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Crusader", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Saint", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Apostle", 5000);
            else
                return new LifeTitle("the Angel", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationClanBear)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Cub", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Bear", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Bear Champion", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Bearling", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("Bear-Mind", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("Bear-Soul", 5000);
            else
                return new LifeTitle("the Bear Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationClanEagle)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Eaglet", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Eagle", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Eagle Champion", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Majestic Eagle", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("Eagle-Mind", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("Eagle-Soul", 5000);
            else
                return new LifeTitle("the Eagle Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationClanElk)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Calf", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Elk", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Elk Champion", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Elkling", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("Elk-Mind", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("Elk-Soul", 5000);
            else
                return new LifeTitle("the Elk Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationClanless)
        {
            // The lost-clan perk swaps in a Lynx-themed ladder. It keeps the same glory scale and
            // shares the tier 2 and tier 3 titles with the plain clanless ladder below.
            if (character.perks.Contains("last_of_a_lost_clan"))
            {
                if (gloryTier == 1)
                    return new LifeTitle("the Last", 100);
                else if (gloryTier == 2)
                    return new LifeTitle("the Clanless", 200);
                else if (gloryTier == 3)
                    return new LifeTitle("the Independent", 500);
                else if (gloryTier == 4)
                    return new LifeTitle("the Lynx", 1000);
                else if (gloryTier == 5)
                    return new LifeTitle("the Lynx-Mind", 2000);
                else if (gloryTier == 6)
                    return new LifeTitle("the Lynx-Soul", 5000);
                else
                    return new LifeTitle("the Lynx Eternal", 10000);
            }

            if (gloryTier == 1)
                return new LifeTitle("the Lonely", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Clanless", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Independent", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Champion of the Clanless", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Free", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Lonely Soul", 5000);
            else
                return new LifeTitle("the Clan on One", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationCompassion)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Selfless", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Compassionate", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Altruist", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Friend", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Benevolent", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Good", 5000);
            else
                return new LifeTitle("the Friend Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationFamily)
        {
            // The [Son] and [Man] tokens are left in place here and resolved by TokenReplacer in
            // the first overload according to the character's gender.
            if (gloryTier == 1)
                return new LifeTitle("the [Son]", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Family [Man]", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Champion of His Kin", 500);
            else if (gloryTier == 4)
                return new LifeTitle("of the Lineage", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("Keeper of the Bloodline ", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("Kindred-Keeper", 5000);
            else
                return new LifeTitle("the Ancestor", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationGlory)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Forgotten", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Glory-Seeker", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Glorious", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Extraordinary", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Great", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Legend", 5000);
            else
                return new LifeTitle("the Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationHonor)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Sincere", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Honorable", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Dependable", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Brave", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Sterling", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("of Great Valor", 5000);
            else
                return new LifeTitle("the All-Honored", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationPagan)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Superstitious", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Pagan", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Champion of the Gods", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Blessed", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Sage", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("Who Shall Rise Again", 5000);
            else
                return new LifeTitle("the Deity", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationPower)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Powerless", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Powermonger", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Forceful", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Prince", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Far-Ruling", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Supreme", 5000);
            else
                return new LifeTitle("the Lord Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationPride)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Vain", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Proud", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Self-Righteous", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Worthy", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Important", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the First", 5000);
            else
                return new LifeTitle("World-Center", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationRomance)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Hopeless", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Romantic", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Lover", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Love-Struct", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Champion of Love", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Love-Mind", 5000);
            else
                return new LifeTitle("of Love Eternal", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationSpite)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Petty", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Spiteful", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Villain", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Hated", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Evil", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Ill-Born", 5000);
            else
                return new LifeTitle("the Demon", 10000);
        }
        else if (motivation == Adventure.Tag.MotivationSurvival)
        {
            // Only five rungs. Tier 5, and any tier outside 1 to 4, gives "the Shrinking" at 2000,
            // so a Survival career never earns 5000 or 10000 from this ladder.
            if (gloryTier == 1)
                return new LifeTitle("the Dead", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Survivor", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Cautious", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Defender", 1000);
            else
                return new LifeTitle("the Shrinking", 2000);
        }
        else if (motivation == Adventure.Tag.MotivationWealth)
        {
            // Needs the trader perk and more Trading plus FarTravel tags than Thief tags. Example:
            // 2 Trading, 1 FarTravel and 2 Thief give 3 > 2, so trader titles apply. With 3 Thief
            // the sum 3 is not greater and the bandit, thief and generic branches are tried in
            // turn.
            if (character.perks.Contains("trader") && (GetTagCount(career.tags, Adventure.Tag.Trading) + GetTagCount(career.tags, Adventure.Tag.FarTravel) > GetTagCount(career.tags, Adventure.Tag.Thief)))
            {
                if (gloryTier == 1)
                    return new LifeTitle("the Haggler", 100);
                else if (gloryTier == 2)
                    return new LifeTitle("the Trader", 200);
                else if (gloryTier == 3)
                    return new LifeTitle("the Fur Merchant", 500);
                else if (gloryTier == 4)
                    return new LifeTitle("the Far-Trader", 1000);
                else if (gloryTier == 5)
                    return new LifeTitle("the Silver Merhant", 2000);
                else if (gloryTier == 6)
                    return new LifeTitle("the World-Traveler", 5000);
                else
                    return new LifeTitle("the Legendary Trader", 10000);
            }
            else if (GetTagCount(career.tags, Adventure.Tag.Thief) >= 2 && GetTagCount(career.tags, Adventure.Tag.Violent) >= 2 && character.perks.Contains("warrior"))
            {
                // The bandit ladder requires at least two Thief tags, at least two Violent tags
                // and the warrior perk. It is only reached when the trader test failed, so a
                // character meeting both tests gets trader titles.
                if (gloryTier == 1)
                    return new LifeTitle("the Hoodlum", 100);
                else if (gloryTier == 2)
                    return new LifeTitle("the Bandit", 200);
                else if (gloryTier == 3)
                    return new LifeTitle("the Villain", 500);
                else if (gloryTier == 4)
                    return new LifeTitle("the Marauder", 1000);
                else if (gloryTier == 5)
                    return new LifeTitle("the Brigand", 2000);
                else if (gloryTier == 6)
                    return new LifeTitle("the Thief-Warrior", 5000);
                else
                    return new LifeTitle("the Lord of Bandits", 10000);
            }
            else if (character.perks.Contains("thief") && GetTagCount(career.tags, Adventure.Tag.Thief) >= 3)
            {
                // The thief ladder needs the thief perk and at least three Thief tags. A character
                // who also has the warrior perk and two Violent tags is caught by the bandit
                // branch first.
                if (gloryTier == 1)
                    return new LifeTitle("the Pickpocket", 100);
                else if (gloryTier == 2)
                    return new LifeTitle("the Thief", 200);
                else if (gloryTier == 3)
                    return new LifeTitle("the Criminal", 500);
                else if (gloryTier == 4)
                    return new LifeTitle("the Robber", 1000);
                else if (gloryTier == 5)
                    return new LifeTitle("the Owl", 2000);
                else if (gloryTier == 6)
                    return new LifeTitle("the Spider", 5000);
                else
                    return new LifeTitle("the Lord of Thieves", 10000);
            }
            else
            {
                // The generic wealth ladder, used when no trade or crime profile matched. Only
                // tiers 1 and 2 look at the career's money.
                if (gloryTier == 1)
                {
                    // Example: tier 1 with 99 money gives "the Poor", while 100 or more gives the
                    // other title. Both award 100 glory.
                    if (career.money < 100)
                        return new LifeTitle("the Poor", 100);
                    else
                        return new LifeTitle("the Unsuccesful", 100);
                }
                else if (gloryTier == 2)
                {
                    // Tier 2 splits at 250 money instead, with both outcomes worth 200 glory.
                    if (career.money < 250)
                        return new LifeTitle("the Silverlust", 200);
                    else
                        return new LifeTitle("the Rich", 200);
                }
                else if (gloryTier == 3)
                    return new LifeTitle("the Greedy", 500);
                else if (gloryTier == 4)
                    return new LifeTitle("the Hoarder", 1000);
                else if (gloryTier == 5)
                    return new LifeTitle("the Traveller", 2000);
                else if (gloryTier == 6)
                    return new LifeTitle("the Far-Traveler", 5000);
                else
                    return new LifeTitle("Silver-Soul", 10000);   
            }
        }
        else if (motivation == Adventure.Tag.MotivationWorldly)
        {
            if (gloryTier == 1)
                return new LifeTitle("the Fool", 100);
            else if (gloryTier == 2)
                return new LifeTitle("the Worldly", 200);
            else if (gloryTier == 3)
                return new LifeTitle("the Doubter", 500);
            else if (gloryTier == 4)
                return new LifeTitle("the Sensible", 1000);
            else if (gloryTier == 5)
                return new LifeTitle("the Champion of Reason", 2000);
            else if (gloryTier == 6)
                return new LifeTitle("the Very Wise", 5000);
            else
                return new LifeTitle("Hitchens", 10000);
        }

        // Reached only for a motivation that is neither Nothing nor one of the seventeen
        // motivations handled above, for example a trait tag passed in directly by a caller.
        return new LifeTitle("the Unforeseen Error", 1000);
    }

    /// <summary>
    /// Counts every occurrence of one tag by a linear scan. An empty list gives 0. The wealth
    /// branches compare these counts against each other and against fixed thresholds.
    /// </summary>
    public int GetTagCount(List<Adventure.Tag> tagList, Adventure.Tag tagToFind)
    {
        int tagCount = 0;

        for (int i = 0; i < tagList.Count; i++)
        {
            if (tagList[i] == tagToFind)
                tagCount++;
        }

        return tagCount;
    }

    /// <summary>
    /// Candidate title for a weighted scoring pass. After construction, AddScores accumulates a raw
    /// score from the career and character, and GetScore divides it by how many sources the title
    /// lists, so titles with long requirement lists are not favoured just for listing more.
    /// </summary>
    private class TitleContainer
    {
        public string title;
        /// <summary>
        /// Each match against career or choice tags adds 1 for scoreTags and subtracts 1 for
        /// negativeTags, counted once per occurrence and per matching entry.
        /// </summary>
        public Adventure.Tag[] scoreTags;
        public Adventure.Tag[] negativeTags;
        /// <summary>
        /// Each matching memory adds 5 and each matching perk adds 3 to the raw score.
        /// </summary>
        public string[] scoreMemories;
        public string[] scorePerks;
        /// <summary>
        /// Multipliers applied to kill counts by AddClanKills and AddReligionKills. A zero value
        /// skips reading the matching slot of the kill array.
        /// </summary>
        public float weightChristianKills;
        public float weightPaganKills;
        public float weightWorldlyKills;
        public float weightBearKills;
        public float weightElkKills;
        public float weightEagleKills;
        public float weightClanlessKills;
        /// <summary>
        /// Scales how much of the clamped 0 to 1000 money range counts. Zero disables the money
        /// term entirely.
        /// </summary>
        public float moneyWeight;
        public int tier;
        
        /// <summary>
        /// Sum of every entry of the constructor's killWeights array, used only in the GetScore
        /// divisor. It stays 0 when no array was given.
        /// </summary>
        private float killWeightSum;
        /// <summary>
        /// Running raw total built by the Add methods. Nothing resets it, so every Add call adds on
        /// top of earlier ones.
        /// </summary>
        private float score;
        /// <summary>
        /// Final multiplier applied in GetScore. AddScores scales it by tier distance and can set
        /// it to zero, which makes GetScore return zero.
        /// </summary>
        public float weight = 1.0f;

        public int gloryOverride = -1;

        /// <summary>
        /// Copies the lists and weights, derives the glory award, and unpacks killWeights into the
        /// named weight fields. Any of the arrays may be null; the Add methods and GetScore check
        /// for that.
        /// </summary>
        public TitleContainer(string title, float weight, int gloryOverride, Adventure.Tag[] scoreTags, Adventure.Tag[] negativeTags,
            string[] scoreMemories, string[] scorePerks, float[] killWeights, int tier, float moneyWeight)
        {
            this.title = title;
            this.weight = weight;
            this.scoreTags = scoreTags;
            this.negativeTags = negativeTags;
            this.scoreMemories = scoreMemories;
            this.scorePerks = scorePerks;
            this.moneyWeight = moneyWeight;

            this.title = title;

            // A non-negative override wins, so 0 can be forced explicitly. Otherwise tier 1 gives
            // 100, tier 2 gives 1000, tier 3 gives 2500, tier 4 gives 10000, and any other tier
            // gives 0.
            if (gloryOverride >= 0)
            {
                this.glory = gloryOverride;
            }
            else
            {
                switch(tier)
                {
                    case 1:
                        this.glory = 100;
                        break;
                    case 2:
                        this.glory = 1000;
                        break;
                    case 3:
                        this.glory = 2500;
                        break;
                    case 4:
                        this.glory = 10000;
                        break;
                    default:
                        this.glory = 0;
                        break;
                }
            }

            // Positional layout: index 0 Christian, 1 Pagan, 2 Worldly, 3 Elk, 4 Bear, 5 Eagle, 6
            // Clanless. A shorter array leaves the remaining weights at zero.
            if (killWeights != null)
            {
                if (killWeights.Length > 0)
                    this.weightChristianKills = killWeights[0];

                if (killWeights.Length > 1)
                    this.weightPaganKills = killWeights[1];

                if (killWeights.Length > 2)
                    this.weightWorldlyKills = killWeights[2];

                if (killWeights.Length > 3)
                    this.weightElkKills = killWeights[3];

                if (killWeights.Length > 4)
                    this.weightBearKills = killWeights[4];

                if (killWeights.Length > 5)
                    this.weightEagleKills = killWeights[5];

                if (killWeights.Length > 6)
                    this.weightClanlessKills = killWeights[6];

                // Sums all entries, including any beyond index 6 that have no named field. Those
                // extra entries only enlarge the divisor.
                this.killWeightSum = 0;
                for (int i = 0; i < killWeights.Length; i++)
                {
                    this.killWeightSum += killWeights[i];
                }
            }
        }

        public int glory { get; private set; }

        /// <summary>
        /// Divisor is 1 plus one per score tag, two per perk, four per memory, plus killWeightSum
        /// and moneyWeight. Example: 2 tags, 1 perk and 1 memory with no kills or money give 1 + 2
        /// + 2 + 4 = 9. If both tags, the perk and the memory each match once, the score is (2 + 3
        /// + 5) × 1 / 9 ≈ 1.11. The leading 1 keeps the divisor positive when nothing is configured
        /// and the weights are non-negative.
        /// </summary>
        public float GetScore()
        {
            float normalizingFactor = 1 +
                (scoreTags != null ? scoreTags.Length : 0) + 
                (scorePerks != null ? scorePerks.Length * 2 : 0) + 
                (scoreMemories != null ? scoreMemories.Length * 4 : 0) + 
                killWeightSum + moneyWeight;

            // Negative tag matches or negative kill weights can make this result negative.
            return (score * weight) / normalizingFactor;
        }

        /// <summary>
        /// Gathers every scoring source into score, then adjusts weight by how the character's Tier
        /// compares with the container's tier field. Call it once per container: a second call adds
        /// every source again and compounds the weight change.
        /// </summary>
        public void AddScores(CareerData career, CharacterData character)
        {
            AddTags(career.tags);

            // Only when the career's last recorded choice is above zero, the choice is looked up
            // from the player's saved adventure id, screen and choice. Its tags are then counted
            // again on top of the career tags. A failed lookup returning null simply skips this.
            if (career.choices.Count > 0 && career.choices[career.choices.Count -1] > 0)
            {
                AdventureChoice lastChoice = AdventureFactory.GetChoice(Player.GetPlayerData().lastAdventureId,
                    Player.GetPlayerData().lastScreen, Player.GetPlayerData().lastChoice);

                if (lastChoice != null)
                    AddTags(new List<Adventure.Tag>(lastChoice.tags));
            }
            
            AddMemories(career.memories);
            AddPerks(character.perks);
            AddClanKills(career.defeatedClans);
            AddReligionKills(career.defeatedReligions);
            AddMoney(career.money);

            // One tier below the title quarters the weight, and two or more below zero it and
            // stop. More than one tier above divides the weight by the gap plus one. Example:
            // character Tier 5 against tier 2 divides by 1 + 5 − 2 = 4. Equal, or exactly one
            // above, leaves the weight unchanged.
            if (character.Tier + 1 == this.tier)
                weight *= 0.25f;
            else if (character.Tier < this.tier)
            {
                if (Debug.isDebugBuild)
                    Debug.Log("Too low tier for " + title);

                weight = 0.0f;
                return;
            }
            else if (character.Tier > this.tier + 1)
            {
                this.weight /= (1 + character.Tier - this.tier);
            }
        }

        /// <summary>
        /// Example: 250 money with moneyWeight 2 adds 2 × 0.25 = 0.5. Amounts over 1000 count as
        /// 1000, and negative amounts count as zero.
        /// </summary>
        public void AddMoney(int money)
        {
            if (moneyWeight == 0.0f)
                return;

            money = Mathf.Clamp(money, 0, 1000);

            score += (moneyWeight * (money / 1000f));
        }

        /// <summary>
        /// A tag listed in both scoreTags and negativeTags nets zero per occurrence. A tag repeated
        /// inside scoreTags scores once per copy.
        /// </summary>
        public void AddTags(List<Adventure.Tag> tags)
        {
            if (tags == null)
                return;

            for (int i = 0; i < tags.Count; i++)
            {
                if (scoreTags != null)
                    for (int j = 0; j < scoreTags.Length; j++)
                    {
                        if (tags[i] == scoreTags[j])
                            score++;
                    }

                if (negativeTags != null)
                    for (int j = 0; j < negativeTags.Length; j++)
                    {
                        if (tags[i] == negativeTags[j])
                            score--;
                    }
            }
        }

        /// <summary>
        /// String Equals is an exact, case-sensitive match. A memory present twice in the career
        /// scores twice.
        /// </summary>
        public void AddMemories(List<string> memories)
        {
            if (memories == null || scoreMemories == null)
                return;

            for (int i = 0; i < memories.Count; i++)
            {
                for (int j = 0; j < scoreMemories.Length; j++)
                {
                    if (memories[i].Equals(scoreMemories[j]))
                        score+= 5;
                }
            }
        }

        /// <summary>
        /// Same matching as memories, but each hit is worth 3.
        /// </summary>
        public void AddPerks(List<string> perks)
        {
            if (perks == null || scorePerks == null)
                return;

            for (int i = 0; i < perks.Count; i++)
            {
                for (int j = 0; j < scorePerks.Length; j++)
                {
                    if (perks[i].Equals(scorePerks[j]))
                        score+= 3;
                }
            }
        }

        /// <summary>
        /// Kill array slots: index 1 Elk, 2 Bear, 3 Eagle, 4 Clanless; index 0 is never read. A
        /// slot is read only when its weight is non-zero, so a shorter array works as long as the
        /// weights for the missing slots are zero.
        /// </summary>
        public void AddClanKills(int[] kills)
        {
            if (kills == null)
                return;

            if (weightBearKills != 0.0f)
                score += weightBearKills * kills[2];

            if (weightEagleKills != 0.0f)
                score += weightEagleKills * kills[3];

            if (weightElkKills != 0.0f)
                score += weightElkKills * kills[1];

            if (weightClanlessKills != 0.0f)
                score += weightClanlessKills * kills[4];
        }

        /// <summary>
        /// Religion kill slots: index 1 Christian, 2 Pagan, 3 Worldly; index 0 is never read. As
        /// with clan kills, a slot is read only when its weight is non-zero.
        /// </summary>
        public void AddReligionKills(int[] kills)
        {
            if (kills == null)
                return;

            if (weightChristianKills != 0.0f)
                score += weightChristianKills * kills[1];

            if (weightPaganKills != 0.0f)
                score += weightPaganKills * kills[2];

            if (weightWorldlyKills != 0.0f)
                score += weightWorldlyKills * kills[3];
        }
    }
}
