/*
 * Builds and caches procedurally generated opponents for adventures, and loads that cache from
 * saves. GetOpponent looks up a cached opponent by adventure id and base-character name; on a
 * miss, GetGenericCharacterData reads underscore-separated tags in the base name and assembles a
 * new CharacterData: level, clan, religion, personality, perks, home upgrades, looks, name and
 * weapon. Each generated opponent is inserted at the front of the shared static list. The list is
 * filled lazily by the Opponents getter through LoadSyncV1, or explicitly by LoadSyncV2 or
 * GetLegacy, and GetData hands the same list out for saving. Nearly every choice draws from
 * UnityEngine.Random, so two calls with the same base data give different opponents.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class GenericOpponent
{
	/// <summary>
	/// Upper bound on how many opponents each loader copies from a save; loaders take entries from
	/// index 0 upward.
	/// </summary>
	public const int maxSaveOpponents = 6;

	/// <summary>
	/// Backing list for Opponents; null means nothing has been loaded yet. GetData and the loaders
	/// read it directly so they do not trigger the lazy load.
	/// </summary>
	internal static List<OpponentContainer> _opponents;

	/// <summary>
	/// Reading this loads from the save through LoadSyncV1 the first time, so callers get a
	/// non-null list unless LoadSyncV1 itself throws. Assigning null makes the next read load
	/// again.
	/// </summary>
	internal static List<OpponentContainer> Opponents
	{
		get
		{
			if (_opponents == null)
			{
				// LoadSyncV1 assigns a new list to _opponents before it reads Opponents, so this
				// getter is not re-entered.
				LoadSyncV1();
			}
			return _opponents;
		}
		set
		{
			_opponents = value;
		}
	}

	/// <summary>
	/// Each name pool is sampled with Random.Range(0, Length), so every entry is equally likely; an
	/// entry listed twice, such as "Grain" and "Oak" in the pagan male list, is twice as likely.
	/// </summary>
	public static readonly string[] genericNamesChristianMale = new string[] { "Mathew", "Mark", "Luke", "John", "Johan", "Marcus", "Josephus", "Caleb", "Abel", "Cain", "Peter", "Paul", "Joshua", "Jonathan", "Josef", "Job", "Joel", "Andrew", "Hadrian", "Simon", "Geoffrey", "Henry", "William", "Charles", "James", "Philip", "Thomas", "Bartholomew", "Nathaniel", "Judas", "Zebediah", "Christopher" };

	public static readonly string[] genericNamesChristianFemale = new string[] { "Mary", "Maria", "Abigail", "Anna", "Delilah", "Dinah", "Elisabeth", "Eve", "Joanna", "Julia", "Leah", "Miriam", "Naomi", "Oprah", "Rebekah", "Sarah", "Susanne", "Tamar", "Gertrud" };

	public static readonly string[] genericNamesPaganMale = new string[]
	{
		"Eldermind", "Scar", "Dawn", "Lusted", "Moose", "Caredfor", "Goodlove", "Goodform", "Elderwhite", "Elderday", "Evening", "Wind", "Windhope", "Longedfor", "Nightfrost", "Desire", "Faraway", "Farmind", "Farsway", "Farlight",
		"Venge", "Heartbreak", "Goldman", "Golden", "Court", "Lovemind", "Earthgrain", "Seaday", "Favourite", "Lovedone", "Riser", "Wolverine", "Youngman", "Daychild", "Dayling", "Iron", "Warfoot", "Winterling", "Argybargy", "Hope",
		"Hopelove", "Tower", "Mist", "Sway", "Mightling", "Rancor", "Grain", "Manling", "Silver", "Bow", "Wilder", "Fox", "Oak", "Dayhate", "Summerling", "Fire", "Feel", "Guard", "Hammer", "Boatling", "Waterlight", "Grain", "Calm",
		"Quiet", "Cane", "Able", "Gale", "Storm", "Oak", "Valiant", "Manyday", "Lost", "Found", "Lasthope", "Eveningstar", "Crowsbeak", "Paw", "Core", "Sacred", "Firm"
	};

	public static readonly string[] genericNamesPaganFemale = new string[]
	{
		"Morning", "Morn", "Only", "Evening", "Berry", "Acorn", "Summerwind", "Winterwind", "Tail", "Headstrong", "Dawn", "Dusk", "Springwind", "Autumnwind", "Auburn", "White", "Red", "Grey", "Violet", "Crimson", "Blue", "Azure", "Blueberry", "Carmine",
		"Black", "Brown", "Sky", "Earth", "Ocean"
	};

	public static readonly string[] genericNamesWorldlyMale = new string[]
	{
		"Eldie", "Deli", "Faire", "Heartie", "Jose", "Cane", "Able", "Josh", "Tim", "Matt", "Hitch", "Harold", "Dog", "Wilhelm", "Warrie", "Bob", "Man", "Hobbe",
		"Strangelove", "Hans", "Saku", "Firstborn", "Secondborn", "Thirdborn", "Fourthborn", "Everyoung", "Ordinary", "Blue-eyes", "Pale", "Tall", "Norm", "Abnorm", "Fine"
	};

	public static readonly string[] genericNamesWorldlyFemale = new string[]
	{
		"Marja", "Abby", "Anna", "Lisa", "Joan", "Lea", "Sara", "Suzie", "Morn", "Berry", "Auburn", "White", "Red", "Crimson", "Blue", "Carmine",
		"Black", "Brown", "Nea", "Anu"
	};

	public static readonly string[] genericNamesForeignMale = new string[]
	{
		"Grenjar", "Oddi", "Gudny", "Dag", "Njal", "Styrmi", "Gudmund", "Leif", "Eystein", "Haroldsson", "Egil", "Gunnlaug", "Nidud", "Atli", "Thakkrad", "Gelli", "Aunund",
		"Sorli", "Hreidmar", "Hogni", "Slagfid", "Eric",
		"Athelstan", "Jormunrek", "Hamdir", "Isleif", "Hrein", "Hauk", "Gizur", "Illugi", "Hodbrodd"
	};

	public static readonly string[] genericNamesForeignFemale = new string[] { "Alfhild", "Bergljot", "Dagmar", "Eira", "Gunilla", "Ingrid", "Jorunn", "Saga", "Sigfrid", "Tove", "Ylva" };

	/// <summary>
	/// Place names used by GetNickName, prefixed with "of ", in the fallback roll of 0.25 or less.
	/// </summary>
	public static readonly string[] nicksPlace = new string[]
	{
		"Whitebirch Forest", "Stag Valley", "Lake Island", "Thickwood", "Lichen Hills", "Whitefield",
		"South Shore", "West Shore", "Ruined Village", "Swamp River", "Tavastia", "Silver Valley", "Hillside"
	};

	/// <summary>
	/// Gendered fallback nicknames; GetNickName picks from one of these two lists when its roll
	/// falls in (0.25, 0.6].
	/// </summary>
	public static readonly string[] nicksRandomMale = new string[]
	{
		"Farswayson", "Harold", "Haroldson", "son of Harold", "The Handsome", "H. A. Rold", "Dlorah", "Harold II", "the Har Old", "ha Rold", "the Harold", "the Haråld",
		"Harlod", "Harold Harold", "the Father", "the Brother", "the Uncle"
	};

	public static readonly string[] nicksRandomFemale = new string[] { "Harold's Daughter", "the Beautiful", "Haroldress", "the Mother", "the Sister", "the Aunt" };

	public static readonly string[] nicksRandomGenderless = new string[]
	{
		"Far-Farer", "the Odd", "the Free", "Morningsway", "Nightsway", "the Ugly", "the Bitter", "the Sweet", "the Big Nose", "the Equal", "the Oak", "the Ender",
		"the Slender", "the White", "the Tall", "Longshaft", "Longleg", "the Black", "Helm", "the Fox", "the Owl", "the Wolverine", "the Deer", "the Birch", "the Spruce", "the Pine", "the Sharp", "the Bastard",
		"of Harold", "from Harold", "of House Harold", "Haroldine", "Haroldsbane", "the Haroic", "the Haroldsome",
		"Harold-Bane", "Harold-Mind", "Far-Harold", "Harold-Farer", "Nightharold", "Morningharold", "of Arold",
		"Haroldling", "von Harold", "Harold Who", "the Harold Bearer", "the Harold Keeper", "Winterharold", "Haroldway",
		"Harold Harold", "Haroldlander", "of Many Harolds", "the Truth of Harold",
		"for Harold", "Haroldsworn", "of Order of Harold", "Harold-Seeker", "the Servant of Harold", "the Haroldborn",
		"the Pale", "the White", "the Grey", "the Strange", "the Red", "Fine", "the Fine", "the Fat", "of Many Words", "the Mute", "the Faceless", "the Quick", "the Clever", "the Firm",
		"the Thin", "the Slim"
	};

	private const string genericSaveNamePart = "gnrc_";

	/// <summary>
	/// Picks a first name from the Christian, Pagan or Worldly pool for the gender. Any religion
	/// that is neither Christian nor Pagan uses the Worldly pool, and any gender that is not Female
	/// uses the male pools.
	/// </summary>
	public static string GetRandomName(Religion religion, Gender gender)
	{
		string[] names;
		if (gender == Gender.Female)
		{
			if (religion == Religion.Christian)
			{
				names = genericNamesChristianFemale;
			}
			else if (religion == Religion.Pagan)
			{
				names = genericNamesPaganFemale;
			}
			else
			{
				names = genericNamesWorldlyFemale;
			}
		}
		else if (religion == Religion.Christian)
		{
			names = genericNamesChristianMale;
		}
		else if (religion == Religion.Pagan)
		{
			names = genericNamesPaganMale;
		}
		else
		{
			names = genericNamesWorldlyMale;
		}
		// Random.Range with int bounds excludes the upper bound, so index stays within
		// 0..Length-1.
		int index = UnityEngine.Random.Range(0, names.Length);
		return names[index];
	}

	public static void ClearOpponents()
	{
		if (Opponents != null)
		{
			Opponents.Clear();
		}
	}

	/// <summary>
	/// Removes only the first container whose data matches under ==. Later duplicates stay in the
	/// list.
	/// </summary>
	public static void RemoveOpponent(CharacterData data)
	{
		if (Opponents != null)
		{
			for (int i = 0; i < Opponents.Count; i++)
			{
				if (Opponents[i].data == data)
				{
					Opponents.RemoveAt(i);
					break;
				}
			}
		}
	}

	/// <summary>
	/// Returns the cached opponent for this adventure and base character if there is one. Otherwise
	/// it generates one, caches it and returns it, so repeated calls in the same adventure get the
	/// same opponent.
	/// </summary>
	public static CharacterData GetOpponent(int adventureId, CharacterData baseData)
	{
		if (Opponents == null)
		{
			LoadSyncV1();
		}
		for (int i = 0; i < Opponents.Count; i++)
		{
			// The key is the pair (base name, adventure id). The same base character in another
			// adventure gets its own opponent.
			if (Opponents[i].baseName == baseData.name && Opponents[i].adventureId == adventureId)
			{
				return Opponents[i].data;
			}
		}
		CharacterData genericCharacterData = GetGenericCharacterData(baseData);
		// Inserting at index 0 keeps the newest opponents at the front. The loaders keep only the
		// first maxSaveOpponents entries, so after the list is stored through GetData and loaded
		// again, the most recent ones survive.
		AddOpponentToList(new OpponentContainer(adventureId, baseData.name, genericCharacterData));
		return genericCharacterData;
	}

	private static void AddOpponentToList(OpponentContainer opponent)
	{
		Opponents.Insert(0, opponent);
	}

	/// <summary>
	/// Tag-driven generator. Each '_' token of baseData.name sets or shifts a trait. Tokens are
	/// handled left to right, so a later token overrides an earlier one on the same trait. Unknown
	/// tokens are matched against personality names and then perk ids; anything else is ignored.
	/// The float level does not hold the character level. It is a multiplier used only by
	/// SetHomeUpgrades. It starts at the player's tier, and a difficulty token replaces it with
	/// SetLevel's result.
	/// </summary>
	public static CharacterData GetGenericCharacterData(CharacterData baseData)
	{
		string[] tokens = baseData.name.Split('_');
		CharacterData characterData = new CharacterData();
		characterData.id = baseData.id;
		// The player's tier picks the level ranges in SetLevel. The variable is reused for perk
		// tiers further down, so the player's tier is read again later rather than taken from
		// here.
		int tier = Player.GetCharacterData().Tier;
		float level = tier;
		string nickName = string.Empty;
		string weaponId = null;
		List<string> extraPerks = new List<string>();
		for (int i = 0; i < tokens.Length; i++)
		{
			if (tokens[i] == "easy")
			{
				// SetLevel sets characterData.level and returns a new home-upgrade multiplier.
				// Token order matters: in "wildling_easy", easy runs after wildling and resets
				// level to 0, so the wildling reduction is lost.
				level = SetLevel(0, tier, characterData);
				if (UnityEngine.Random.value < 0.25f)
				{
					characterData.aging++;
				}
			}
			else if (tokens[i] == "medium")
			{
				level = SetLevel(1, tier, characterData);
			}
			else if (tokens[i] == "hard")
			{
				level = SetLevel(2, tier, characterData);
			}
			else if (tokens[i] == "randomdiff")
			{
				// Range(0, 3) gives 0, 1 or 2, so easy, medium and hard are equally likely.
				level = SetLevel(UnityEngine.Random.Range(0, 3), tier, characterData);
			}
			else if (tokens[i] == "christian")
			{
				characterData.religion = Religion.Christian;
			}
			else if (tokens[i] == "pagan")
			{
				characterData.religion = Religion.Pagan;
			}
			else if (tokens[i] == "worldly")
			{
				characterData.religion = Religion.Worldly;
			}
			else if (tokens[i] == "elk")
			{
				characterData.clan = Clan.Elk;
			}
			else if (tokens[i] == "bear")
			{
				characterData.clan = Clan.Bear;
			}
			else if (tokens[i] == "trader")
			{
				extraPerks.Add("trader");
			}
			else if (tokens[i] == "eagle")
			{
				characterData.clan = Clan.Eagle;
			}
			else if (tokens[i] == "clanless")
			{
				characterData.clan = Clan.Clanless;
			}
			else if (tokens[i] == "thief")
			{
				extraPerks.Add("thief");
			}
			else if (tokens[i] == "bandit")
			{
				// Bandit adds the thief perk like the thief token, and also supplies a fallback
				// nickname. The extraPerks list may hold "thief" twice, but duplicates are
				// filtered when the perks are added.
				extraPerks.Add("thief");
				nickName = "the Bandit";
				// Only a still-Neutral personality is replaced, so a personality token placed
				// before bandit is kept. Range(0, 4) gives the four outcomes 25% each.
				if (characterData.personality == Personality.Neutral)
				{
					int roll = UnityEngine.Random.Range(0, 4);
					if (roll == 0)
					{
						characterData.personality = Personality.Loner;
					}
					else if (roll == 1)
					{
						characterData.personality = Personality.Impulsive;
					}
					else if (roll == 2)
					{
						characterData.personality = Personality.Selfish;
					}
					else if (roll == 3)
					{
						characterData.personality = Personality.Moody;
					}
				}
			}
			else if (tokens[i] == "hunter")
			{
				extraPerks.Add("hunter");
			}
			else if (tokens[i] == "warrior")
			{
				extraPerks.Add("warrior");
			}
			else if (tokens[i] == "wildling")
			{
				characterData.clan = Clan.Clanless;
				weaponId = "sword_saex";
				// Subtracts between 0.5 and 1.0 from the home-upgrade multiplier. Example: after
				// "hard" gives 0.8, a roll of 0.4 leaves 0.8 - 0.7 = 0.1.
				level -= UnityEngine.Random.value * 0.5f + 0.5f;
			}
			else if (tokens[i] == "foreigner")
			{
				characterData.clan = Clan.Foreigner;
			}
			else if (tokens[i] == "goodguy")
			{
				level += UnityEngine.Random.value * 0.5f;
				extraPerks.Add("friendly");
			}
			else if (tokens[i] == "badguy")
			{
				level -= UnityEngine.Random.value * 0.5f;
				characterData.personality = Personality.Selfish;
			}
			else if (tokens[i] == "old")
			{
				characterData.aging += 2;
			}
			else if (tokens[i] == "male")
			{
				characterData.gender = Gender.Male;
			}
			else if (tokens[i] == "female")
			{
				characterData.gender = Gender.Female;
			}
			else if (tokens[i] == "randomgender")
			{
				if (GameVersion.ShouldDebug())
				{
					Debug.Log("randomgender");
				}
				// Random.value lies in [0, 1], so about 90% of "randomgender" opponents are male.
				if (UnityEngine.Random.value < 0.9f)
				{
					characterData.gender = Gender.Male;
				}
				else
				{
					characterData.gender = Gender.Female;
				}
			}
			else
			{
				bool isPersonality = false;
				// Matches a token against each non-Neutral personality name in lowercase. For
				// example, a token equal to the lowercased name of a Personality value present in
				// Perk.personalityPerks sets that personality.
				foreach (Personality key in Perk.personalityPerks.Keys)
				{
					if (key != Personality.Neutral && key.ToString().ToLower() == tokens[i])
					{
						characterData.personality = key;
						isPersonality = true;
						break;
					}
				}
				// A token that is not a personality is kept as an extra perk only if Perk.Get
				// knows it.
				if (!isPersonality && Perk.Get(tokens[i]) != null)
				{
					extraPerks.Add(tokens[i]);
				}
			}
		}
		// With no clan token, Range(1, 5) gives 1..4, so elk, bear and eagle perks each get 25%
		// and "clanless" gets 25%. Only the perk is added here. The clan field itself is assigned
		// only by the tokens above.
		if (characterData.clan == Clan.NoClan)
		{
			int roll = UnityEngine.Random.Range(1, 5);
			if (roll == 1)
			{
				characterData.AddPerk("elk_clan");
			}
			else if (roll == 2)
			{
				characterData.AddPerk("bear_clan");
			}
			else if (roll == 3)
			{
				characterData.AddPerk("eagle_clan");
			}
			else
			{
				characterData.AddPerk("clanless");
			}
		}
		else
		{
			// With a clan token, the clan's perk comes from the Perk.clanPerks lookup.
			characterData.AddPerk(Perk.clanPerks[characterData.clan]);
		}
		if (characterData.religion == Religion.NoReligion)
		{
			// Range(1, 4) gives 1..3: Christian, Pagan and Worldly perks a third each.
			int roll = UnityEngine.Random.Range(1, 4);
			if (roll == 1)
			{
				characterData.AddPerk("christian");
			}
			else if (roll == 2)
			{
				characterData.AddPerk("pagan");
			}
			else
			{
				characterData.AddPerk("worldly");
			}
		}
		else
		{
			characterData.AddPerk(Perk.religionPerks[characterData.religion]);
		}
		// A Neutral personality first gets a 50% chance at its clan's typical trait. Each clan
		// test rolls only when the clan matches, thanks to short-circuit &&. Otherwise it falls
		// through to a uniform pick among ten traits.
		if (characterData.personality == Personality.Neutral)
		{
			if (characterData.clan == Clan.Bear && UnityEngine.Random.value < 0.5f)
			{
				characterData.AddPerk("conservative");
			}
			else if (characterData.clan == Clan.Elk && UnityEngine.Random.value < 0.5f)
			{
				characterData.AddPerk("stable");
			}
			else if (characterData.clan == Clan.Eagle && UnityEngine.Random.value < 0.5f)
			{
				characterData.AddPerk("organized");
			}
			else if (characterData.clan == Clan.Clanless && UnityEngine.Random.value < 0.5f)
			{
				characterData.AddPerk("loner");
			}
			else
			{
				// Range(1, 11) gives 1..10, each with a 10% chance. The final else covers 10.
				int roll = UnityEngine.Random.Range(1, 11);
				if (roll == 1)
				{
					characterData.AddPerk("openminded");
				}
				else if (roll == 2)
				{
					characterData.AddPerk("conservative");
				}
				else if (roll == 3)
				{
					characterData.AddPerk("organized");
				}
				else if (roll == 4)
				{
					characterData.AddPerk("impulsive");
				}
				else if (roll == 5)
				{
					characterData.AddPerk("social");
				}
				else if (roll == 6)
				{
					characterData.AddPerk("loner");
				}
				else if (roll == 7)
				{
					characterData.AddPerk("friendly");
				}
				else if (roll == 8)
				{
					characterData.AddPerk("selfish");
				}
				else if (roll == 9)
				{
					characterData.AddPerk("stable");
				}
				else
				{
					characterData.AddPerk("moody");
				}
			}
		}
		else
		{
			characterData.AddPerk(Perk.personalityPerks[characterData.personality]);
		}
		for (int j = 0; j < extraPerks.Count; j++)
		{
			// Extra perks are skipped when already present, for example "friendly" from goodguy
			// when the personality roll already gave "friendly".
			if (!characterData.perks.Contains(extraPerks[j]))
			{
				characterData.AddPerk(extraPerks[j]);
			}
		}
		// At most one fighting style is added, only while there are fewer than 4 perks. The chain
		// is checked in order and each test rolls 25%. These perks go straight into the list
		// rather than through AddPerk.
		if (characterData.perks.Count < 4 && UnityEngine.Random.value < 0.25f && characterData.perks.Contains("impulsive"))
		{
			characterData.perks.Add("fighting_style_aggressive");
		}
		else if (characterData.perks.Count < 4 && UnityEngine.Random.value < 0.25f && characterData.perks.Contains("organized"))
		{
			characterData.perks.Add("fighting_style_defensive");
		}
		else if (characterData.perks.Count < 4 && UnityEngine.Random.value < 0.25f && characterData.perks.Contains("stable"))
		{
			characterData.perks.Add("fighting_style_balanced");
		}
		// From here tier means the perk tier for the filling loop. The player's tier is no longer
		// held in this variable.
		tier = 1;
		string perkId = string.Empty;
		List<string> perkChoices = null;
		// Fills perks up to level + 3. The perk tier grows with the current count: tier 1 below 6
		// perks, tier 2 below 10, tier 3 below 16, else tier 4. Example: level 5 targets 8 perks;
		// starting from 4, two tier-1 picks bring it to 6, then two tier-2 picks bring it to 8.
		while (characterData.perks.Count < characterData.level + 3)
		{
			if (characterData.perks.Count < 6)
			{
				tier = 1;
			}
			else if (characterData.perks.Count < 10)
			{
				tier = 2;
			}
			else if (characterData.perks.Count < 16)
			{
				tier = 3;
			}
			else
			{
				tier = 4;
			}
			perkChoices = Perk.GetOpponentPerkIdList(characterData, tier);
			// If the current tier offers nothing, the tier below is tried once. If that is empty
			// too, filling stops early, so the target count is not guaranteed.
			if (perkChoices.Count == 0)
			{
				perkChoices = Perk.GetOpponentPerkIdList(characterData, tier - 1);
			}
			if (perkChoices.Count == 0)
			{
				break;
			}
			int index = UnityEngine.Random.Range(0, perkChoices.Count);
			perkId = perkChoices[index];
			characterData.perks.Add(perkId);
			perkChoices.Remove(perkId);
		}
		// Only a level-0 opponent met by a level-1 player gets weak_hearted.
		if (characterData.level == 0 && Player.GetCharacterData() != null && Player.GetCharacterData().level == 1)
		{
			characterData.AddPerk("weak_hearted");
		}
		// Uses the float multiplier from the token pass, not characterData.level.
		SetHomeUpgrades(characterData, level);
		// Shield choice is a priority chain, so at most one shield is added here. Perk-specific
		// shields beat clan and level rules, and the religious basic shields are the last resort.
		// A character matching none gets no shield.
		if (characterData.perks.Contains("walks_with_the_dead"))
		{
			characterData.equipment.Add("shield_vortex");
		}
		else if (characterData.perks.Contains("echo_in_the_wind"))
		{
			characterData.equipment.Add("shield_sun");
		}
		else if (characterData.perks.Contains("lord_is_my_shield"))
		{
			characterData.equipment.Add("shield_cross");
		}
		else if (characterData.perks.Contains("elk_clan_champion"))
		{
			characterData.equipment.Add("shield_elk");
		}
		else if (characterData.perks.Contains("eagle_clan_champion"))
		{
			characterData.equipment.Add("shield_eagle");
		}
		else if (characterData.perks.Contains("bear_clan_champion"))
		{
			characterData.equipment.Add("shield_bear");
		}
		else if (characterData.clan == Clan.Foreigner && characterData.level >= 4)
		{
			characterData.equipment.Add("shield_dragon");
		}
		else if (characterData.perks.Contains("warrior"))
		{
			// Range(0, 6) gives 0..5, each of the six warrior shields 1 in 6.
			int roll = UnityEngine.Random.Range(0, 6);
			if (roll == 0)
			{
				characterData.equipment.Add("shield_black_arrows");
			}
			else if (roll == 1)
			{
				characterData.equipment.Add("shield_black_cross");
			}
			else if (roll == 2)
			{
				characterData.equipment.Add("shield_red_yellow");
			}
			else if (roll == 3)
			{
				characterData.equipment.Add("shield_red_yellow_swirl");
			}
			else if (roll == 4)
			{
				characterData.equipment.Add("shield_white_cross");
			}
			else if (roll == 5)
			{
				characterData.equipment.Add("shield_white_red");
			}
		}
		else if (characterData.level > 2 && UnityEngine.Random.value < 0.2f)
		{
			characterData.equipment.Add("shield_stripes");
		}
		else if (characterData.level > 5 && UnityEngine.Random.value < 0.4f)
		{
			characterData.equipment.Add("shield_x");
		}
		else if (characterData.perks.Contains("christian"))
		{
			characterData.equipment.Add("basicshieldchristian");
		}
		else if (characterData.perks.Contains("pagan"))
		{
			characterData.equipment.Add("basicshieldpagan");
		}
		// One 50/50 hair colour is shared by beard and hair so both get the same suffix.
		string hairColor = "dark";
		if (UnityEngine.Random.value < 0.5f)
		{
			hairColor = "blond";
		}
		if (characterData.gender == Gender.Male)
		{
			// Rolls 0..4 add one of five beards. Roll 5, one in six, adds none and removes a small
			// beard if equipment already has one.
			int roll = UnityEngine.Random.Range(0, 6);
			if (roll == 0)
			{
				characterData.equipment.Add("beard_big_" + hairColor);
			}
			else if (roll == 1)
			{
				characterData.equipment.Add("beard_braided_" + hairColor);
			}
			else if (roll == 2)
			{
				characterData.equipment.Add("beard_braided_mustache_" + hairColor);
			}
			else if (roll == 3)
			{
				characterData.equipment.Add("beard_double_braided_" + hairColor);
			}
			else if (roll == 4)
			{
				characterData.equipment.Add("beard_small_mustache_" + hairColor);
			}
			else if (characterData.equipment.Contains("beard_small_blond"))
			{
				characterData.equipment.Remove("beard_small_blond");
			}
			else if (characterData.equipment.Contains("beard_small_dark"))
			{
				characterData.equipment.Remove("beard_small_dark");
			}
		}
		// Female rolls are shifted to 1..10, so women never get roll 0 (long hair), and roll 10 is
		// possible for them only.
		int hairRoll = UnityEngine.Random.Range(0, 10);
		if (characterData.gender == Gender.Female)
		{
			hairRoll++;
		}
		// Headgear from perks, foreign warriors and traders takes priority over the hair roll. The
		// two helmets split foreign warriors at levels above 7 and above 2.
		if (characterData.perks.Contains("shaman"))
		{
			characterData.equipment.Add("hat_shaman");
		}
		else if (characterData.clan == Clan.Foreigner && characterData.perks.Contains("warrior") && characterData.level > 7)
		{
			characterData.equipment.Add("helmet_eyeslits");
		}
		else if (characterData.clan == Clan.Foreigner && characterData.perks.Contains("warrior") && characterData.level > 2)
		{
			characterData.equipment.Add("helmet_norman");
		}
		else if (characterData.perks.Contains("trader"))
		{
			characterData.equipment.Add("hat_fur");
		}
		else if (hairRoll == 0)
		{
			characterData.equipment.Add("hair_long_" + hairColor);
		}
		else if (hairRoll == 1)
		{
			characterData.equipment.Add("hair_long_braided_" + hairColor);
		}
		else if (hairRoll == 2)
		{
			characterData.equipment.Add("hair_medium_" + hairColor);
		}
		else if (hairRoll == 3)
		{
			characterData.equipment.Add("hair_medium_braided_" + hairColor);
		}
		else if (hairRoll == 4)
		{
			characterData.equipment.Add("hair_ponytail_" + hairColor);
		}
		else
		{
			// Rolls of 5 and above drop any short-hair entry before choosing a hat. Males rolling
			// 8 or 9 get no hair item at all. Female rolls of 8 to 10 get a ponytail.
			if (characterData.equipment.Contains("hair_short_blond"))
			{
				characterData.equipment.Remove("hair_short_blond");
			}
			else if (characterData.equipment.Contains("hair_short_dark"))
			{
				characterData.equipment.Remove("hair_short_dark");
			}
			if (hairRoll == 5)
			{
				characterData.equipment.Add("hat_fur");
			}
			else if (hairRoll == 6)
			{
				characterData.equipment.Add("hat_hood");
			}
			else if (hairRoll == 7)
			{
				characterData.equipment.Add("hat_simple");
			}
			else if (characterData.gender == Gender.Female)
			{
				characterData.equipment.Add("hair_ponytail_" + hairColor);
			}
		}
		// The base name gets no patronymic here (false). The nickname is appended once below, with
		// the bandit nickname used only when GetNickName returns empty.
		characterData.name = GetRandomGenericName(characterData, false);
		string nick = GetNickName(characterData);
		if (nick == string.Empty && nickName != string.Empty)
		{
			nick = nickName;
		}
		if (nick != string.Empty)
		{
			characterData.name = characterData.name + " " + nick;
		}
		// With more than 6 perks, every entry from index 3 to the end is reversed and the first
		// three stay in place. Example: 8 perks reverse indices 3..7, so the last perk picked
		// comes right after the first three.
		if (characterData.perks.Count > 6)
		{
			characterData.perks.Reverse(3, characterData.perks.Count - 3);
		}
		// Only the first matching skin is added, by priority. Texture is set only when a skin was
		// added.
		if (characterData.perks.Contains("warrior"))
		{
			characterData.availableSkins.Add("warrior_warrior");
		}
		else if (characterData.perks.Contains("trader"))
		{
			characterData.availableSkins.Add("warrior_trader");
		}
		else if (characterData.perks.Contains("thief"))
		{
			characterData.availableSkins.Add("warrior_bandit");
		}
		else if (characterData.perks.Contains("organized"))
		{
			characterData.availableSkins.Add("warrior_organized");
		}
		else if (characterData.perks.Contains("loner"))
		{
			characterData.availableSkins.Add("warrior_loner");
		}
		if (characterData.availableSkins.Count > 0 && !string.IsNullOrEmpty(characterData.availableSkins[0]))
		{
			characterData.Texture = characterData.availableSkins[0];
		}
		// Jewelry depends on the player's tier, read again because the local tier now holds the
		// perk tier. Tier 2 gives a 25% chance each for necklace and bracelet, tier 3 and up 75%
		// each, and lower tiers none.
		if (Player.GetCharacterData().Tier == 2)
		{
			if (UnityEngine.Random.value < 0.25f)
			{
				string[] necklaces = new string[] { "necklace_dualaxe", "necklace_fangs", "necklace_knot", "necklace_thor" };
				characterData.equipment.Add(necklaces[UnityEngine.Random.Range(0, necklaces.Length)]);
			}
			if (UnityEngine.Random.value < 0.25f)
			{
				string[] bracelets = new string[] { "bracelet_1", "bracelet_2", "bracelet_3" };
				characterData.equipment.Add(bracelets[UnityEngine.Random.Range(0, bracelets.Length)]);
			}
		}
		else if (Player.GetCharacterData().Tier > 2)
		{
			if (UnityEngine.Random.value < 0.75f)
			{
				string[] necklaces = new string[] { "necklace_dualaxe", "necklace_fangs", "necklace_knot", "necklace_thor" };
				characterData.equipment.Add(necklaces[UnityEngine.Random.Range(0, necklaces.Length)]);
			}
			if (UnityEngine.Random.value < 0.75f)
			{
				string[] bracelets = new string[] { "bracelet_1", "bracelet_2", "bracelet_3" };
				characterData.equipment.Add(bracelets[UnityEngine.Random.Range(0, bracelets.Length)]);
			}
		}
		// Extra aging by the opponent's own Tier. At Tier 3, roll 0..9 gives +2 for 0-1 (20%), +1
		// for 2-4 (30%), else none. At Tier 4 and up, roll 0..19 gives +3 for 0-1 (10%), +2 for
		// 2-4 (15%), +1 for 5-9 (25%).
		if (characterData.Tier == 2)
		{
			if (UnityEngine.Random.value < 0.2f)
			{
				characterData.aging++;
			}
		}
		else if (characterData.Tier == 3)
		{
			int roll = UnityEngine.Random.Range(0, 10);
			if (roll <= 1)
			{
				characterData.aging += 2;
			}
			else if (roll <= 4)
			{
				characterData.aging++;
			}
		}
		else if (characterData.Tier >= 4)
		{
			int roll = UnityEngine.Random.Range(0, 20);
			if (roll <= 1)
			{
				characterData.aging += 3;
			}
			else if (roll <= 4)
			{
				characterData.aging += 2;
			}
			else if (roll <= 9)
			{
				characterData.aging++;
			}
		}
		// Aging from easy, old and the tier rolls can add up past 4, e.g. old (+2) plus a +3 roll;
		// the clamp keeps it in 0..4.
		characterData.aging = Mathf.Clamp(characterData.aging, 0, 4);
		// Wildling already set a weapon. Otherwise one value picks by level band. Above level 7,
		// four weapons at 10% each. Above level 3, spear 25%, bearded axe 5%, crude axe 5%. Lower
		// levels get a hunting spear 25%, saex 15%, crude axe 20%. Any other value leaves weaponId
		// unset.
		if (weaponId == null)
		{
			float value = UnityEngine.Random.value;
			if (characterData.level > 7)
			{
				if (value < 0.1f)
				{
					weaponId = "spear_war";
				}
				else if (value < 0.2f)
				{
					weaponId = "axe_bearded";
				}
				else if (value < 0.3f)
				{
					weaponId = "sword_fang";
				}
				else if (value < 0.4f)
				{
					weaponId = "sword_hawk";
				}
			}
			else if (characterData.level > 3)
			{
				if (value < 0.25f)
				{
					weaponId = "spear_war";
				}
				else if (value < 0.3f)
				{
					weaponId = "axe_bearded";
				}
				else if (value < 0.35f)
				{
					weaponId = "axe_crude";
				}
			}
			else if (value < 0.25f)
			{
				weaponId = "spear_hunting";
			}
			else if (value < 0.4f)
			{
				weaponId = "sword_saex";
			}
			else if (value < 0.6f)
			{
				weaponId = "axe_crude";
			}
		}
		characterData.equipment.Add(weaponId);
		characterData.AutoSelectEquipment();
		// Clan and religion perks are put back at indices 0 and 1 when something else sits there.
		// Each test reads perks[0] or perks[1] directly, and only the clan and religion fields
		// decide which perk goes in.
		if (characterData.clan == Clan.Bear && characterData.perks[0] != "bear_clan")
		{
			characterData.perks.Insert(0, "bear_clan");
		}
		else if (characterData.clan == Clan.Eagle && characterData.perks[0] != "eagle_clan")
		{
			characterData.perks.Insert(0, "eagle_clan");
		}
		else if (characterData.clan == Clan.Elk && characterData.perks[0] != "elk_clan")
		{
			characterData.perks.Insert(0, "elk_clan");
		}
		else if (characterData.clan == Clan.Clanless && characterData.perks[0] != "clanless")
		{
			characterData.perks.Insert(0, "clanless");
		}
		if (characterData.religion == Religion.Christian && characterData.perks[1] != "christian")
		{
			characterData.perks.Insert(1, "christian");
		}
		else if (characterData.religion == Religion.Pagan && characterData.perks[1] != "pagan")
		{
			characterData.perks.Insert(1, "pagan");
		}
		else if (characterData.religion == Religion.Worldly && characterData.perks[1] != "worldly")
		{
			characterData.perks.Insert(1, "worldly");
		}
		return characterData;
	}

	/// <summary>
	/// Sets data.level from the difficulty and the player's tier, and returns the home-upgrade
	/// multiplier. Int Random.Range excludes the upper bound. Easy returns 0. Medium returns
	/// Random.value - 0.25, in [-0.25, 0.75]. Hard returns 0.5 + value * 0.5, in [0.5, 1.0].
	/// </summary>
	private static float SetLevel(int diff, int tier, CharacterData data)
	{
		float result = 0f;
		if (diff <= 0)
		{
			if (tier <= 1)
			{
				data.level = 0;
			}
			else if (tier == 2)
			{
				// Range(2, 3) can only return 2.
				data.level = UnityEngine.Random.Range(2, 3);
			}
			else if (tier == 3)
			{
				// Range(7, 9) returns 7 or 8. The next line, Range(10, 13), returns 10 to 12.
				data.level = UnityEngine.Random.Range(7, 9);
			}
			else
			{
				data.level = UnityEngine.Random.Range(10, 13);
			}
			result = 0f;
		}
		else if (diff == 1)
		{
			if (tier <= 1)
			{
				// Range(1, 2) always returns 1, the medium level for tier 1 and below.
				data.level = UnityEngine.Random.Range(1, 2);
			}
			else if (tier <= 2)
			{
				data.level = UnityEngine.Random.Range(3, 6);
			}
			else if (tier <= 3)
			{
				data.level = UnityEngine.Random.Range(6, 13);
			}
			else
			{
				data.level = UnityEngine.Random.Range(13, 20);
			}
			result += UnityEngine.Random.value - 0.25f;
		}
		else
		{
			if (tier <= 1)
			{
				data.level = 3;
			}
			else if (tier <= 2)
			{
				data.level = UnityEngine.Random.Range(7, 9);
			}
			else if (tier <= 3)
			{
				data.level = UnityEngine.Random.Range(12, 15);
			}
			else
			{
				// Hard at tier 4 and up spans levels 15 to 24.
				data.level = UnityEngine.Random.Range(15, 25);
			}
			result += 0.5f + UnityEngine.Random.value * 0.5f;
		}
		return result;
	}

	/// <summary>
	/// Every branch assigns a name, so the "Henrietta" and "Henry" initial values are always
	/// replaced. At exactly level 13 a 10% roll gives a fixed name. Otherwise foreign clan beats
	/// religion, and the remaining religions mix pools. Roll 0..9 gives Christian for 0-1 (20%),
	/// Pagan for 2-4 (30%), Foreign for 5 (10%) and Worldly for 6-9 (40%).
	/// </summary>
	public static string GetRandomGenericName(CharacterData data, bool addNickName)
	{
		if (data.gender == Gender.Female)
		{
			string name = "Henrietta";
			if (data.level == 13 && UnityEngine.Random.value < 0.1f)
			{
				name = "Ruby";
			}
			else if (data.clan == Clan.Foreigner)
			{
				name = genericNamesForeignFemale[UnityEngine.Random.Range(0, genericNamesForeignFemale.Length)];
			}
			else if (data.religion == Religion.Christian)
			{
				name = genericNamesChristianFemale[UnityEngine.Random.Range(0, genericNamesChristianFemale.Length)];
			}
			else if (data.religion == Religion.Pagan)
			{
				name = genericNamesPaganFemale[UnityEngine.Random.Range(0, genericNamesPaganFemale.Length)];
			}
			else
			{
				int roll = UnityEngine.Random.Range(0, 10);
				if (roll <= 1)
				{
					name = genericNamesChristianFemale[UnityEngine.Random.Range(0, genericNamesChristianFemale.Length)];
				}
				else if (roll <= 4)
				{
					name = genericNamesPaganFemale[UnityEngine.Random.Range(0, genericNamesPaganFemale.Length)];
				}
				else if (roll == 5)
				{
					name = genericNamesForeignFemale[UnityEngine.Random.Range(0, genericNamesForeignFemale.Length)];
				}
				else
				{
					name = genericNamesWorldlyFemale[UnityEngine.Random.Range(0, genericNamesWorldlyFemale.Length)];
				}
			}
			// When asked, a nickname is appended. Without one, there is a 25% chance of a
			// "daughter of" or "son of" suffix. The nested call passes false, so the suffix never
			// nests further.
			if (addNickName)
			{
				string nick = GetNickName(data);
				if (nick != string.Empty)
				{
					name = name + " " + nick;
				}
				else if (UnityEngine.Random.value < 0.25f)
				{
					// The parent name uses the same data, so it comes from the same gender's pools
					// as the child.
					name = name + " daughter of " + GetRandomGenericName(data, false);
				}
			}
			return name;
		}
		else
		{
			string name = "Henry";
			if (data.level == 13 && UnityEngine.Random.value < 0.1f)
			{
				name = "Ruben";
			}
			else if (data.clan == Clan.Foreigner)
			{
				name = genericNamesForeignMale[UnityEngine.Random.Range(0, genericNamesForeignMale.Length)];
			}
			else if (data.religion == Religion.Christian)
			{
				name = genericNamesChristianMale[UnityEngine.Random.Range(0, genericNamesChristianMale.Length)];
			}
			else if (data.religion == Religion.Pagan)
			{
				name = genericNamesPaganMale[UnityEngine.Random.Range(0, genericNamesPaganMale.Length)];
			}
			else
			{
				int roll = UnityEngine.Random.Range(0, 10);
				if (roll <= 1)
				{
					name = genericNamesChristianMale[UnityEngine.Random.Range(0, genericNamesChristianMale.Length)];
				}
				else if (roll <= 4)
				{
					name = genericNamesPaganMale[UnityEngine.Random.Range(0, genericNamesPaganMale.Length)];
				}
				else if (roll == 5)
				{
					name = genericNamesForeignMale[UnityEngine.Random.Range(0, genericNamesForeignMale.Length)];
				}
				else
				{
					name = genericNamesWorldlyMale[UnityEngine.Random.Range(0, genericNamesWorldlyMale.Length)];
				}
			}
			if (addNickName)
			{
				string nick = GetNickName(data);
				if (nick != string.Empty)
				{
					name = name + " " + nick;
				}
				else if (UnityEngine.Random.value < 0.25f)
				{
					name = name + " son of " + GetRandomGenericName(data, false);
				}
			}
			return name;
		}
	}

	/// <summary>
	/// Returns the nickname of the first matching perk in this priority order. For example, a
	/// character with both legendary_hunter and shaman is "the Hunt-Master". Without a listed perk,
	/// a roll gives a place, clan or random nickname, or an empty string.
	/// </summary>
	public static string GetNickName(CharacterData data)
	{
		string result = string.Empty;
		// Drawn before the perk checks, so one random value is used up even when a perk decides
		// the nickname.
		float roll = UnityEngine.Random.value;
		if (data.perks.Contains("sympathetic_wisdom"))
		{
			result = "the Wise";
		}
		else if (data.perks.Contains("ancestral_wisdom"))
		{
			result = "the Wise";
		}
		else if (data.perks.Contains("possessed_by_lempo"))
		{
			result = "the Lempo";
		}
		else if (data.perks.Contains("mountain-heart"))
		{
			result = "Mountain-Heart";
		}
		else if (data.perks.Contains("storm-heart"))
		{
			result = "Storm-Heart";
		}
		else if (data.perks.Contains("legendary_hunter"))
		{
			result = "the Hunt-Master";
		}
		else if (data.perks.Contains("legendary_warrior"))
		{
			result = "the War-Master";
		}
		else if (data.perks.Contains("legendary_weaponsmith"))
		{
			result = "the Weapon-Master";
		}
		else if (data.perks.Contains("legendary_farmer"))
		{
			result = "the Land-Master";
		}
		else if (data.perks.Contains("legendary_fisher"))
		{
			result = "the Fish-Master";
		}
		else if (data.perks.Contains("legendary_thief"))
		{
			result = "the Shadow";
		}
		else if (data.perks.Contains("legendary_trader"))
		{
			result = "the Trade-Master";
		}
		else if (data.perks.Contains("chosen_one"))
		{
			result = "the Chosen One";
		}
		else if (data.perks.Contains("elk-mind"))
		{
			result = "the Elk-Mind";
		}
		else if (data.perks.Contains("eagle-mind"))
		{
			result = "the Eagle-Mind";
		}
		else if (data.perks.Contains("bear-mind"))
		{
			result = "the Bear-Mind";
		}
		else if (data.perks.Contains("independent"))
		{
			result = "the Independent";
		}
		else if (data.perks.Contains("evil_eye"))
		{
			result = "Evil-Eyed";
		}
		else if (data.perks.Contains("boasts_and_brags"))
		{
			result = "the Boaster";
		}
		else if (data.perks.Contains("jolly_fellow"))
		{
			result = "the Jolly";
		}
		else if (data.perks.Contains("heart_of_stone"))
		{
			result = "Stone-Heart";
		}
		else if (data.perks.Contains("dauntless"))
		{
			result = "the Dauntless";
		}
		else if (data.perks.Contains("ill-tempered"))
		{
			result = "the Ill-Tempered";
		}
		else if (data.perks.Contains("eagle_eyes"))
		{
			result = "Eagle Eye";
		}
		else if (data.perks.Contains("respect_among_peers"))
		{
			result = "the Respected";
		}
		else if (data.perks.Contains("armorer"))
		{
			result = "the Armorer";
		}
		else if (data.perks.Contains("strong_arms"))
		{
			result = "Strong-Arms";
		}
		else if (data.perks.Contains("healthy_diet_year_round"))
		{
			result = "the Healthy";
		}
		else if (data.perks.Contains("wolf-mind"))
		{
			result = "the Wolf-Mind";
		}
		else if (data.perks.Contains("far-travelled"))
		{
			result = "the Far-Traveller";
		}
		else if (data.perks.Contains("bear-soul"))
		{
			result = "Bear-Soul";
		}
		else if (data.perks.Contains("weaponsmith"))
		{
			result = "the Weaponsmith";
		}
		else if (data.perks.Contains("shaman"))
		{
			result = "the Shaman";
		}
		else if (data.perks.Contains("eagle_clan_champion") || data.perks.Contains("bear_clan_champion") || data.perks.Contains("elk_clan_champion"))
		{
			result = "the Champion";
		}
		else if (data.perks.Contains("mighty_elk_ancestor") || data.perks.Contains("mighty_bear_ancestor") || data.perks.Contains("mighty_eagle_ancestor"))
		{
			result = "the Champion";
		}
		else if (data.perks.Contains("mighty_ancestor"))
		{
			result = "the Lynx";
		}
		else if (data.perks.Contains("pilgrim"))
		{
			result = "the Pilgrim";
		}
		else if (data.perks.Contains("warrior_of_jesus"))
		{
			result = "the Crusader";
		}
		else if (data.perks.Contains("student_of_dogma"))
		{
			result = "the Student";
		}
		else if (data.perks.Contains("greedy"))
		{
			result = "the Greedy";
		}
		else if (data.perks.Contains("bouts_of_mania"))
		{
			result = "the Maniac";
		}
		else if (data.perks.Contains("fair_fighter"))
		{
			result = "the Fair";
		}
		else if (data.perks.Contains("defender_of_traditions"))
		{
			result = "the Traditionalist";
		}
		else if (data.perks.Contains("flaming_passion"))
		{
			result = "Fire-Heart";
		}
		else if (data.perks.Contains("no_patience"))
		{
			result = "the Hasty";
		}
		else if (data.perks.Contains("lone_wolf"))
		{
			result = "the Lone Wolf";
		}
		else if (data.perks.Contains("firm_as_rock"))
		{
			result = "the Rock";
		}
		else if (data.perks.Contains("elk_skiier"))
		{
			result = "the Elk-Skiier";
		}
		else if (data.perks.Contains("smith"))
		{
			result = "the Smith";
		}
		else if (data.perks.Contains("honor_code"))
		{
			result = "the Honorable";
		}
		else if (data.perks.Contains("bountiful_harvest"))
		{
			result = "the Farmer";
		}
		else if (data.perks.Contains("noble_eagle") || data.perks.Contains("noble_bear") || data.perks.Contains("noble_elk"))
		{
			result = "the Noble";
		}
		else if (data.perks.Contains("smith"))
		{
			result = "the Smith";
		}
		else if (data.perks.Contains("lord_is_my_sword"))
		{
			result = "the Hammer of God";
		}
		else if (data.perks.Contains("lord_is_my_shield"))
		{
			result = "the Guardian";
		}
		else if (data.perks.Contains("knife-fighter"))
		{
			result = "the Thief";
		}
		else if (data.perks.Contains("fisherman"))
		{
			if (data.gender == Gender.Female)
			{
				result = "the Fisherwoman";
			}
			else
			{
				result = "the Fisherman";
			}
		}
		else if (data.perks.Contains("never_underestimates"))
		{
			result = "the Open-Minded";
		}
		else if (data.perks.Contains("stubborn"))
		{
			result = "the Stubborn";
		}
		else if (data.perks.Contains("pattern-finder"))
		{
			result = "the Organized";
		}
		else if (data.perks.Contains("isolated"))
		{
			result = "the Loner";
		}
		else if (data.perks.Contains("loved_by_all"))
		{
			result = "the Friendly";
		}
		else if (data.perks.Contains("no_mercy"))
		{
			result = "the Merciless";
		}
		else if (data.perks.Contains("consistent_to_a_fault"))
		{
			result = "the Stable";
		}
		else if (data.perks.Contains("center_of_attention"))
		{
			result = "the Social";
		}
		else if (data.perks.Contains("unpredictable"))
		{
			result = "the Moody";
		}
		else if (data.Tier >= 1 && data.clan != Clan.Foreigner)
		{
			if (roll <= 0.25f)
			{
				result = "of " + nicksPlace[UnityEngine.Random.Range(0, nicksPlace.Length)];
			}
			else if (roll <= 0.3f && data.clan == Clan.Bear)
			{
				result = "of Bear Clan";
			}
			else if (roll <= 0.3f && data.clan == Clan.Elk)
			{
				result = "of Elk Clan";
			}
			else if (roll <= 0.3f && data.clan == Clan.Eagle)
			{
				result = "of Eagle Clan";
			}
			else if (roll <= 0.6f)
			{
				result = data.gender == Gender.Female ? nicksRandomFemale[UnityEngine.Random.Range(0, nicksRandomFemale.Length)] : nicksRandomMale[UnityEngine.Random.Range(0, nicksRandomMale.Length)];
			}
		}
		return result;
	}

	/// <summary>
	/// Wraps the live _opponents list by reference for saving; it does not copy it. It reads the
	/// field, not the property, so it does not load and yields a null list if nothing has been
	/// loaded.
	/// </summary>
	public static OpponentContainerList GetData()
	{
		return new OpponentContainerList
		{
			opponents = _opponents
		};
	}

	/// <summary>
	/// Resets the cache and refills it from the local save's opponent list. It copies at most
	/// maxSaveOpponents entries from the front and leaves the cache empty when the save has no
	/// list.
	/// </summary>
	public static void LoadSyncV2()
	{
		if (_opponents == null)
		{
			_opponents = new List<OpponentContainer>();
		}
		else
		{
			_opponents.Clear();
		}
		OpponentContainerList opponents = SaveManager.Instance.LocalSave.opponents;
		if (opponents != null && opponents.opponents != null)
		{
			for (int i = 0; i < maxSaveOpponents && i < opponents.opponents.Count; i++)
			{
				Opponents.Add(opponents.opponents[i]);
			}
		}
	}

	/// <summary>
	/// Same reset and refill as LoadSyncV2, but it reads an OpponentContainerList stored under the
	/// "Opponents" key. The Opponents getter calls it for the lazy first load.
	/// </summary>
	public static void LoadSyncV1()
	{
		if (_opponents == null)
		{
			_opponents = new List<OpponentContainer>();
		}
		else
		{
			_opponents.Clear();
		}
		OpponentContainerList serializable = SaveManager.Instance.GetSerializable<OpponentContainerList>("Opponents");
		if (serializable != null)
		{
			for (int i = 0; i < maxSaveOpponents && i < serializable.opponents.Count; i++)
			{
				Opponents.Add(serializable.opponents[i]);
			}
		}
	}

	/// <summary>
	/// Rebuilds the cache from per-slot legacy keys 0..maxSaveOpponents-1. A slot is loaded only
	/// when its character-data string exists. Its adventure id and base name come from sibling keys
	/// with the same index, so empty slots are skipped and do not stop the scan.
	/// </summary>
	public static void GetLegacy(SaveManagers.SaveManagerLegacy saveManager)
	{
		if (_opponents == null)
		{
			_opponents = new List<OpponentContainer>();
		}
		else
		{
			Opponents.Clear();
		}
		for (int i = 0; i < maxSaveOpponents; i++)
		{
			if (saveManager.HasString("characterdata-genericopponent_" + i))
			{
				Opponents.Add(new OpponentContainer(saveManager.GetInt("genericopponent-adventureid_" + i), saveManager.GetString("genericopponent-basename_" + i), CharacterData.GetByIdLegacy("genericopponent_" + i, saveManager)));
			}
		}
	}

	/// <summary>
	/// Adds every default building, then up to a budget of extra allowed buildings. The budget is
	/// round(multiplier * 8, 14 or 18) by the opponent's Tier. Example: Tier 1 with multiplier 0.6
	/// gives round(4.8) = 5 extra. A multiplier of 0 or below, from easy, a low medium roll or
	/// wildling, gives no extras.
	/// </summary>
	public static void SetHomeUpgrades(CharacterData data, float level)
	{
		// Copied into a new list so the loop below changes only this copy, not the collection
		// returned by GetDefaultBuildings.
		List<Perk> defaultBuildings = new List<Perk>(HomeUpgrade.GetDefaultBuildings());
		foreach (Perk item in defaultBuildings)
		{
			data.AddHomeUpgrade(item);
		}
		List<Perk> availableBuildingPerkList = Perk.GetAvailableBuildingPerkList();
		int buildingsLeft = 0;
		if (data.Tier <= 1)
		{
			buildingsLeft = Mathf.RoundToInt(8f * level);
		}
		else if (data.Tier <= 2)
		{
			buildingsLeft = Mathf.RoundToInt(14f * level);
		}
		else
		{
			buildingsLeft = Mathf.RoundToInt(18f * level);
		}
		// Repeated passes let a building that IsAllowed rejected earlier be tried again after
		// others have been added. The loop stops when the budget is spent or a whole pass adds
		// nothing, so it cannot spin forever.
		while (buildingsLeft > 0)
		{
			bool added = false;
			for (int i = 0; i < availableBuildingPerkList.Count; i++)
			{
				if (buildingsLeft <= 0)
				{
					break;
				}
				// Buildings already owned, including the defaults, are dropped from the
				// candidates. The i-- after each RemoveAt keeps the next element from being
				// skipped.
				if (data.homeUpgrades.Any((Perk building) => building.id == availableBuildingPerkList[i].id))
				{
					availableBuildingPerkList.RemoveAt(i);
					i--;
				}
				else if (Perk.IsAllowed(availableBuildingPerkList[i], data, false, false, false, true))
				{
					data.AddHomeUpgrade(availableBuildingPerkList[i]);
					availableBuildingPerkList.RemoveAt(i);
					i--;
					buildingsLeft--;
					added = true;
				}
			}
			if (!added)
			{
				break;
			}
		}
	}
}
