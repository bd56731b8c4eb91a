/*
 * Builds the list of perks a player earns automatically from an adventure choice, and finds which
 * motivation perk a set of adventure tags points to. The constructor and Init fill rewards from
 * the choice. A story memory can grant one special perk. Then each motivation tag on the choice
 * adds its perk when the character lacks that perk and IsAvailableMotivationPerk approves the
 * career record. The static motivationPerks table links motivation tags to perk ids and is shared
 * by the static lookup helpers. Character and career data are read from Player on every call, so
 * rewards reflect the player state at the moment Init runs.
 */
using System.Collections.Generic;
using UnityEngine;

public class AutomaticPerkManager {
    private AdventureChoice choice;
    public List<Perk> rewards { get; private set; }

    /// <summary>
    /// Maps each motivation tag to the id of the perk it grants. Tags not listed here never produce
    /// a motivation perk and are ignored by every lookup below.
    /// </summary>
    public static readonly Dictionary<Adventure.Tag, string> motivationPerks = new Dictionary<Adventure.Tag, string> {
        { Adventure.Tag.MotivationChristian, "for_christianity" },
        { Adventure.Tag.MotivationPagan, "for_paganism" },
        { Adventure.Tag.MotivationWorldly, "for_worldly" },
        { Adventure.Tag.MotivationClanElk, "for_clan_elk" },
        { Adventure.Tag.MotivationClanEagle, "for_clan_eagle" },
        { Adventure.Tag.MotivationClanBear, "for_clan_bear" },
        { Adventure.Tag.MotivationClanless, "for_clanless" },
        { Adventure.Tag.MotivationCompassion, "for_compassion" },
        { Adventure.Tag.MotivationFamily, "for_family" },
        { Adventure.Tag.MotivationGlory, "for_glory" },
        { Adventure.Tag.MotivationHonor, "for_honor" },
        { Adventure.Tag.MotivationPower, "for_power" },
        { Adventure.Tag.MotivationPride, "for_pride" },
        { Adventure.Tag.MotivationRomance, "for_romance" },
        { Adventure.Tag.MotivationSpite, "for_spite" },
        { Adventure.Tag.MotivationSurvival, "for_survival" },
        { Adventure.Tag.MotivationWealth, "for_wealth" }
    };

    /// <summary>
    /// A motivation perk needs at least this many recorded instances of its tag in the career.
    /// Instances above this count form a surplus that the later checks use.
    /// </summary>
    public const int minMotivationTags = 6;
    /// <summary>
    /// Base allowance of defeats against a clan before that clan's motivation perk is denied. The
    /// surplus of tag instances is subtracted from this allowance.
    /// </summary>
    public const int maxOwnClanKills = 4;

    #region Methods

    public AutomaticPerkManager(AdventureChoice choice) {
        this.choice = choice;
        Init();
    }

    /// <summary>
    /// Rebuilds rewards from scratch. Call it again after player data changes to refresh the list
    /// for the same choice.
    /// </summary>
    public void Init() {
        rewards = MakeAutomaticPerks();
    }

    /// <summary>
    /// Clears and reuses the existing list instead of allocating a new one, so a caller holding the
    /// rewards reference sees the new contents. Memory perks come first, then motivation perks in
    /// the order of choice.tags.
    /// </summary>
    private List<Perk> MakeAutomaticPerks() {
        //reset perks
        if (rewards == null)
            rewards = new List<Perk>();
        else
            rewards.Clear();

        //special perks for story memories/completed adventures

        //tribal king
        if (choice.memory == "TRIBAL_KING") {
            if (rewards == null)
                rewards = new List<Perk>();
            // The special perk is granted only once. A character who already owns it gets nothing,
            // and no stats are logged.
            if (!Player.GetCharacterData().perks.Contains("tribal_king")) {
                string log_id = "tribal_king";
                Dictionary<string, string> properties = new Dictionary<string, string>();
                properties.Add("level", Player.GetCharacterData().level.ToString());
                GameStats.Log(log_id, properties);
                rewards.Add(Perk.Get("tribal_king"));

                // A second event with the same id also carries total glory, clan and religion, and
                // is passed false as a third argument.
                log_id = "tribal_king";
                properties = new Dictionary<string, string>();
                properties.Add("level", Player.GetCharacterData().level.ToString());
                properties.Add("totalglory", Player.Instance.totalStats.totalGlory.ToString());
                properties.Add("clan", Player.GetCharacterData().clan.ToString());
                properties.Add("religion", Player.GetCharacterData().religion.ToString());
                GameStats.Log(log_id, properties, false);
            }
        }
        //noble eagle
        else if (choice.memory == "ENNOBLED_EAGLE") {
            if (rewards == null)
                rewards = new List<Perk>();
            if (!Player.GetCharacterData().perks.Contains("noble_eagle")) {
                rewards.Add(Perk.Get("noble_eagle"));
            }
        }

        //perks based on motivations
        if (choice.tags != null) {
            for (int i=0; i < choice.tags.Length; i++) {
                // A tag adds its perk only if it appears in motivationPerks, the character does
                // not own that perk yet, and the career conditions hold.
                if (motivationPerks.ContainsKey(choice.tags[i])
                    && !Player.GetCharacterData().perks.Contains(motivationPerks[choice.tags[i]])
                    && IsAvailableMotivationPerk(choice.tags[i]))
                    rewards.Add(Perk.Get(motivationPerks[choice.tags[i]]));
            }
        }

        return rewards;
    }

    /// <summary>
    /// True only when the tag is a motivation tag whose perk id equals perkId. Any tag missing from
    /// the table gives false.
    /// </summary>
    public static bool IsMatchingCause(string perkId, Adventure.Tag tag) {
        return motivationPerks.ContainsKey(tag) && motivationPerks[tag] == perkId;
    }

    /// <summary>
    /// Walks tags in order and returns the display name of the first motivation perk found in the
    /// given perk list. Returns null when nothing matches or tags is empty.
    /// </summary>
    public static string GetCauseString(List<string> perks, Adventure.Tag[] tags) {
        for (int i=0; i < tags.Length; i++) {
            if (motivationPerks.ContainsKey(tags[i]) && perks.Contains(motivationPerks[tags[i]])) {
                return Perk.Get(motivationPerks[tags[i]]).name;
            }
        }

        return null;
    }

    /// <summary>
    /// Same walk without the ownership test: the first tag that has any motivation perk decides the
    /// name.
    /// </summary>
    public static string GetCauseString(Adventure.Tag[] tags) {
        for (int i = 0; i < tags.Length; i++) {
            if (motivationPerks.ContainsKey(tags[i])) {
                return Perk.Get(motivationPerks[tags[i]]).name;
            }
        }

        return null;
    }

    /// <summary>
    /// Like the first GetCauseString, but returns the perk id resolved through Perk.Get instead of
    /// its name.
    /// </summary>
    public static string GetCausePerkId(List<string> perks, Adventure.Tag[] tags) {
        for (int i=0; i < tags.Length; i++) {
            if (motivationPerks.ContainsKey(tags[i]) && perks.Contains(motivationPerks[tags[i]])) {
                return Perk.Get(motivationPerks[tags[i]]).id;
            }
        }

        return null;
    }

    private bool IsAvailableMotivationPerk(Adventure.Tag motivation) {
        // With N career instances of the tag, any N below 6 fails at once.
        if (Player.GetCareerData().CountTagInstances(motivation) < minMotivationTags) {
            return false;
        }

        // Clan motivations allow at most 4 - (N - 6) recorded defeats of that clan. For N = 8 the
        // limit is 2, so 3 defeats make the perk unavailable. For N = 6 up to 4 defeats are
        // allowed.
        if (motivation == Adventure.Tag.MotivationClanElk &&
            Player.GetCareerData().defeatedClans[(int)Clan.Elk] > maxOwnClanKills - (Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags)) {
            return false;
        } else if (motivation == Adventure.Tag.MotivationClanEagle &&
            Player.GetCareerData().defeatedClans[(int)Clan.Eagle] > maxOwnClanKills - (Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags)) {
            return false;
        } else if (motivation == Adventure.Tag.MotivationClanBear &&
            Player.GetCareerData().defeatedClans[(int)Clan.Bear] > maxOwnClanKills - (Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags)) {
            return false;
        } else if (motivation == Adventure.Tag.MotivationClanless &&
            Player.GetCareerData().defeatedClans[(int)Clan.Clanless] > maxOwnClanKills - (Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags)) {
            return false;
        }

        // Contrary career tags are compared against the surplus N - 6, with OutOfGodsGrace counted
        // twice. For N = 9 the surplus is 3: one OutOfGodsGrace plus one GoodPagan (2 + 1 = 3)
        // still passes, and one more contrary tag fails.
        if (motivation == Adventure.Tag.MotivationChristian) {
            int impossibleMotivationCount = Player.GetCareerData().CountTagInstances(Adventure.Tag.OutOfGodsGrace) * 2;
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.GoodPagan);
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.MotivationWorldly);
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.MotivationPagan);

            if (impossibleMotivationCount > Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags) {
                return false;
            }
        } else if (motivation == Adventure.Tag.MotivationPagan) {
            int impossibleMotivationCount = 0;
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.GoodChristian);
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.MotivationChristian);
            impossibleMotivationCount += Player.GetCareerData().CountTagInstances(Adventure.Tag.MotivationWorldly);

            if (impossibleMotivationCount > Player.GetCareerData().CountTagInstances(motivation) - minMotivationTags) {
                return false;
            }
        }

        // All other motivations only need the minimum count.
        return true;
    }

    #endregion //Methods
}
