/*
 * Builds a Hunt for a HuntId from a title, a flavor text and an array of HuntRewardContainer
 * entries. Each entry wraps a HuntReward, which has singular and plural names, two numbers and a
 * lowercase key, and adds two numbers of its own. The checks run top to bottom and return on the
 * first match, and several ids share one definition, such as the two fishing ids. Every call
 * constructs a new Hunt with new reward objects. Any id not tested below falls through to the
 * ordinary hunt at the end, so the method never returns null.
 */
using UnityEngine;

public class HuntFactory {

    /// <summary>
    /// HuntFactory keeps no state, so the result depends only on huntId.
    /// </summary>
    public Hunt GetHunt(HuntId huntId)
    {
        // Fishing and ThickwoodFishing get the same seven entries; Salmon and Bucket of Fish each
        // appear more than once, each time with a different pair of container numbers.
        if(huntId == HuntId.Fishing || huntId == HuntId.ThickwoodFishing)
        {
            return new Hunt("Fishing", "A good fishing trip not only provides food for your family, but can also be a source for a little extra income.", 
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Salmon", "Salmons", 10, 0, "salmon"), 7, 1), 
                    new HuntRewardContainer(new HuntReward("Salmon", "Salmons", 10, 0, "salmon"), 4, 4),
                    new HuntRewardContainer(new HuntReward("Bucket of Fish", "Buckets of Fish", 5, 0, "fishbucket"), 7, 6),
                    new HuntRewardContainer(new HuntReward("Bucket of Fish", "Buckets of Fish", 5, 0, "fishbucket"), 5, 7),
                    new HuntRewardContainer(new HuntReward("Bucket of Fish", "Buckets of Fish", 5, 0, "fishbucket"), 3, 3),
                    new HuntRewardContainer(new HuntReward("Salmon", "Salmons", 10, 0, "salmon"), 1, 2),
                    new HuntRewardContainer(new HuntReward("Bucket of Fish", "Buckets of Fish", 5, 0, "fishbucket"), 1, 1)
                });
        }
        // This is the only hunt that lists Bear twice; its Fox reward uses the same numbers as the
        // Fox in Tier3, ForeignStrongholdT3 and the Beaver hunt.
        if (huntId == HuntId.Bear)
        {
            return new Hunt("Bear Hunt", "Bear, the King of the Forest, is a mighty catch, and hunting one is considered a ritual of its own.",
                new HuntRewardContainer[] {
                   new HuntRewardContainer(new HuntReward("Bear", "Bears", 100, 200, "bear"), 2, 1),
                   new HuntRewardContainer(new HuntReward("Bear", "Bears", 100, 200, "bear"), 1, 3),
                   new HuntRewardContainer(new HuntReward("Fox", "Foxes", 60, 0, "fox"), 2, 3),
                   new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 2, 4),
                   new HuntRewardContainer(new HuntReward("Wolf", "Wolves", 20, 25, "wolf"), 1, 2),
                   new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 1, 5),
                   new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 1),
            });
        }
        // Tier1, ThickwoodTier1 and RuinedVillage1 share this four-entry hunt, while
        // RuinedVillage2 has its own definition further down.
        if (huntId == HuntId.Tier1 || huntId == HuntId.ThickwoodTier1 || huntId == HuntId.RuinedVillage1)
        {
            return new Hunt("A Quick Hunt", "A quick hunting trip to the nearby woods to gather some resources.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 4, 3),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 4, 3),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 1)
                });
        }
        // Tier2 and ThickwoodTier2 give Fox 40 where every other hunt that includes Fox gives 60.
        // Deer appears twice here, both times with 7 as the container's second number.
        if (huntId == HuntId.Tier2 || huntId == HuntId.ThickwoodTier2)
        {
            return new Hunt("A Hunting Trip", "A good trip to the hunting grounds.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 2, 1),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 3, 2),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 1, 4),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 4, 7),
                    new HuntRewardContainer(new HuntReward("Fox", "Foxes", 40, 0, "fox"), 1, 4),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 1, 7),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 4, 2)
                });
        }
        // Tier3 has six entries and is the only tier hunt that includes Bear.
        if (huntId == HuntId.Tier3)
        {
            return new Hunt("A Great Hunting Trip", "A long trip to the hunting grounds with a good group of family and friends.",
                new HuntRewardContainer[] {
                   new HuntRewardContainer(new HuntReward("Bear", "Bears", 100, 200, "bear"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 3, 1),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 2, 3),
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Wolf", "Wolves", 20, 25, "wolf"), 6, 2),
                    new HuntRewardContainer(new HuntReward("Fox", "Foxes", 60, 0, "fox"), 2, 3)
                });
        }
        // Shares its title with the Tier2 hunt but has its own eight entries, with Deer and Rabbit
        // listed twice each.
        if (huntId == HuntId.ForeignStrongholdT3)
        {
            return new Hunt("A Hunting Trip", "An arduous hunting trip in a foreign land.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Bear", "Bears", 100, 200, "bear"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 6, 3),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 2, 4),
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 3, 6),
                    new HuntRewardContainer(new HuntReward("Fox", "Foxes", 60, 0, "fox"), 2, 5),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 3, 4),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 2)
                });
        }
        // Beaver appears three times, each with a different pair of container numbers, alongside
        // smaller game.
        if (huntId == HuntId.Beaver)
        {
            return new Hunt("A Beaver Hunt", "Beaver is especially prized for its fur, and people can sometimes go to great lengths to acquire it.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 6, 1),
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 2, 3),
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 1, 4),
                    new HuntRewardContainer(new HuntReward("Wolf", "Wolves", 20, 25, "wolf"), 4, 2),
                    new HuntRewardContainer(new HuntReward("Fox", "Foxes", 60, 0, "fox"), 1, 3),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 2, 6),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 3, 3),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 1)
                });
        }
        // Uses the Beaver hunt's title with a different text and list; Wolf appears twice and
        // Rabbit three times.
        if (huntId == HuntId.RuinedVillage2)
        {
            return new Hunt("A Beaver Hunt", "A Beaver has been spotted nearby. Time to go hunting!.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 2, 1),
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 1, 4),
                    new HuntRewardContainer(new HuntReward("Wolf", "Wolves", 20, 25, "wolf"), 7, 3),
                    new HuntRewardContainer(new HuntReward("Wolf", "Wolves", 20, 25, "wolf"), 3, 6),
                    new HuntRewardContainer(new HuntReward("Deer", "Deers", 25, 0, "deer"), 2, 6),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 3, 3),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 2, 2),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 1)
                });
        }
        // Any HuntId not matched above reaches this four-entry hunt.
        return new Hunt("A Hunt", "An ordinary hunting trip.",
                new HuntRewardContainer[] {
                    new HuntRewardContainer(new HuntReward("Beaver", "Beavers", 100, 0, "beaver"), 1, 1),
                    new HuntRewardContainer(new HuntReward("Elk", "Elks", 50, 20, "elk"), 1, 2),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 4, 3),
                    new HuntRewardContainer(new HuntReward("Rabbit", "Rabbits", 10, 0, "rabbit"), 1, 1)
                });
    }
}
