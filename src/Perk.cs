/*
 * Holds the perk catalogue: records are parsed from pipe-separated text assets into a lazily built
 * static cache, and the rules here decide which perks a character may pick and when a perk's
 * condition holds. A perk's strength is tier × effect-type factor × condition factor, and that
 * product feeds the effect text, the stat summaries and the bars. Get hands out a fresh copy of a
 * cached record, so per-fight state lives on copies and not in the cache. In combat a copy needs
 * InitForCombat before Update is called on it, and Update raises PerkActivationChanged whenever
 * isActive flips.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using System.Linq;

/// <summary>
/// An instance is either a cached catalogue record in perks or a copy made by Get; combat flags
/// such as isActive are meant to live on copies.
/// </summary>
public class Perk
{
	/// <summary>
	/// Turns a perk level (summed tiers) into stat units per effect type. Personality and Unknown
	/// have no entry, so any lookup for them throws KeyNotFoundException, including the strength
	/// calculation in the constructor and the loader. Example: a tier-2 Speed perk with Always
	/// gives 2 × 0.03 × 1 = 0.06, shown as +6%.
	/// </summary>
	public static readonly Dictionary <EffectType, float> effectTypeFactors = new Dictionary <EffectType, float> {
		{EffectType.None, 0.0f},
		{EffectType.Advance, 1.0f},
		{EffectType.DeathGlory, 0.05f},
		{EffectType.TitleGlory, 0.5f},
		{EffectType.CombatGlory, 0.1f},
		{EffectType.Damage, 1f},
		{EffectType.Defense, 1f},
		{EffectType.DefenseRecovery, 0.1f},
		{EffectType.Dominance, 1f},
		{EffectType.Health, 1f},
		{EffectType.NegativeHealth, 1f},
		{EffectType.Retreat, 1.0f},
		{EffectType.ShieldDefense, 2f}, //Makes the shield defense higher than regular Defense
		{EffectType.Speed, 0.03f}, //Treated as a fraction when unmodified
		{EffectType.Stamina, 1.0f},
		{EffectType.StaminaRecovery, 0.05f}, //Treated as a fraction when unmodified
		{EffectType.OpponentPreview, 1},
		{EffectType.Money, 0.5f},
		{EffectType.AllGlory, 0.05f},
		{EffectType.Charisma, 1.0f},
	};

	/// <summary>
	/// Weights a perk by its condition; every Condition member has an entry. Always and NonCombat
	/// weigh 1, so an unconditional perk's strength is just tier × type factor, while a tier-1
	/// Damage perk on VsSameLevel is worth 1 × 1 × 5 = 5.
	/// </summary>
	public static readonly Dictionary <Condition, float> effectConditionFactors = new Dictionary <Condition, float> {
		{Condition.Always, 1.0f},
		{Condition.NonCombat, 1.0f},

		{Condition.AttackCarefulFast, 2.0f},
		{Condition.AttackCarefulPower, 2.0f},
		{Condition.AttackFast, 2.0f},
		{Condition.AttackPower, 2.0f},
		{Condition.ShieldBash, 3.0f},

		{Condition.Guard, 3.0f},

		{Condition.VsAttackCarefulFast, 3.0f},
		{Condition.VsAttackCarefulPower, 3.0f},
		{Condition.VsAttackFast, 3.0f},
		{Condition.VsAttackPower, 3.0f},
		{Condition.VsShieldBash, 3.0f},

		{Condition.LowDefense, 2.0f},
		{Condition.Broken, 4.0f},
		{Condition.NotWounded, 2.0f},
		{Condition.Wounded, 3.0f},

		{Condition.OpponentLowDefense, 2.0f},
		{Condition.OpponentBroken, 4.0f},
		{Condition.OpponentNotWounded, 2.0f},
		{Condition.OpponentWounded, 3.0f},
		
		{Condition.NotTired, 2.0f},
		{Condition.Tired, 2.0f},
		{Condition.Exhausted, 4.0f},

		{Condition.OpponentTired, 2.0f},
		{Condition.OpponentExhausted, 4.0f},

		{Condition.Same3Attacks, 2.0f},
		{Condition.Opponent3SameAttacks, 4.0f},

		{Condition.RandomIntervals, 4.0f},

		{Condition.First15Seconds, 2.0f},

		{Condition.Losing, 3.0f},
		{Condition.Winning, 3.0f},
		{Condition.NeitherWinning, 2.0f},

		{Condition.VsOtherClan, 2.0f},
		{Condition.VsSameClan, 4.0f},
		{Condition.VsBearClan, 4.0f},
		{Condition.VsEagleClan, 4.0f},
		{Condition.VsElkClan, 4.0f},
		{Condition.VsClanless, 3.0f},
		{Condition.VsChristian, 3.0f},
		{Condition.VsPagan, 3.0f},
		{Condition.VsNonWarrior, 2.0f},
		{Condition.VsWarrior, 3.0f},

		{Condition.VsSameLevel, 5.0f},
		{Condition.VsStronger, 3.0f},
		{Condition.VsWeaker, 2.0f},

		{Condition.OnDeath, 5.0f},
		{Condition.OnGloriousDeath, 3.0f},

		{Condition.ForClanElk, 2.0f},
		{Condition.ForClanEagle, 2.0f},
		{Condition.ForClanBear, 2.0f},
		{Condition.ForClanless, 2.0f},
		{Condition.ForCompassion, 3.0f},
		{Condition.ForFamily, 2.0f},
		{Condition.ForGlory, 1.0f},
		{Condition.ForHonor, 2.0f},
		{Condition.ForPower, 2.0f},
		{Condition.ForPride, 2.0f},
		{Condition.ForRomance, 3.0f},
		{Condition.ForSpite, 2.0f},
		{Condition.ForSurvival, 1.0f},
		{Condition.ForWealth, 2.0f},
		{Condition.ForChristianity, 2.0f},
		{Condition.ForPaganism, 2.0f},
		{Condition.ForWorldly, 2.0f},

		{Condition.VsDarkness, 4.0f},
		{Condition.VsReligious, 2.0f},

		{Condition.VsAxe, 3.0f},
		{Condition.VsSpear, 2.0f},
		{Condition.VsSword, 2.0f},
		{Condition.VsMace, 3.0f},
	};

	/// <summary>
	/// The loader reads categories as integers, and GetPerkList compares them with &lt;= when
	/// ordering, so the member order here is part of the data format.
	/// </summary>
	public enum Category
	{
		Undefined,
		Clan,
		Religion,
		Personality,
		Occupation,
		CombatSkill,
		Epic,
		Adventure,
		Opponent,
		Equipment,
		Home,
		Age,
	}
	
	/// <summary>
	/// The loader parses conditions by name, case-insensitively, so a row naming a condition that
	/// is missing here makes Enum.Parse throw.
	/// </summary>
	public enum Condition
	{
		NonCombat,
		Always,

		//Attack
		AttackFast,
		AttackPower,
		AttackCarefulFast,
		AttackCarefulPower,
		ShieldBash,

		//Defense
		Guard,
		
		//Attack of Opponent
		VsAttackFast,
		VsAttackPower,
		VsAttackCarefulFast,
		VsAttackCarefulPower,
		VsShieldBash,
		
		//Opponent Clan
		VsOtherClan,
		VsSameClan,
		VsElkClan,
		VsBearClan,
		VsEagleClan,
		VsClanless,
		VsChristian,
		VsPagan,
		
		VsWarrior,
		VsNonWarrior,
		
		//Condition
		Losing,
		Winning,
		LowDefense,
		Broken,
		OpponentLowDefense,
		OpponentBroken,
		Tired,
		Exhausted,
		OpponentTired,
		OpponentExhausted,
		NotTired,
		Wounded,
		OpponentWounded,
		NotWounded,
		OpponentNotWounded,

		//Time
		First15Seconds,
		RandomIntervals,

		//Patterns of use
		Same3Attacks,
		Opponent3SameAttacks,

		//Opponent level
		VsStronger,
		VsWeaker,
		VsSameLevel,

		//Death
		OnDeath,
		OnGloriousDeath,

		NeitherWinning,
		
		ForClanElk,
		ForClanEagle,
		ForClanBear,
		ForClanless,
		ForCompassion,
		ForFamily,
		ForGlory,
		ForHonor,
		ForPower,
		ForPride,
		ForRomance,
		ForSpite,
		ForSurvival,
		ForWealth,
		ForChristianity,
		ForPaganism,
		ForWorldly,

		VsDarkness,
		VsReligious,

		VsSword,
		VsSpear,
		VsAxe,
		VsMace,
	}

	/// <summary>
	/// Chooses which half GetEffectText leaves out: NoEffectType drops the stat name after the
	/// number, NoCondition drops the condition phrase.
	/// </summary>
	public enum EffectTextFormat
	{
		Full,
		NoEffectType,
		NoCondition,
	}

	/// <summary>
	/// Parsed by name from the data files; Personality and Unknown have no factor in
	/// effectTypeFactors and no text in GetEffectText.
	/// </summary>
	public enum EffectType
	{
		None,
		
		Advance,
		DeathGlory,
		CombatGlory,
		Damage,
		Defense,
		DefenseRecovery,
		Dominance,
		Health,
		Retreat,
		ShieldDefense,
		Speed,
		Stamina,
		StaminaRecovery,

		//Combined
		AllGlory,
		Money,
		Charisma,
		OpponentPreview,
		NegativeHealth,
		TitleGlory,
		Personality,
		Unknown,
	}

	/// <summary>
	/// Key of the perks cache; CharacterData.perks and requiredPerks refer to perks by this id.
	/// </summary>
	public string id = "0";
	public string name = "Undefined";
	/// <summary>
	/// Added straight into levels, multiplied into strength, and compared against character.Tier in
	/// IsAllowed.
	/// </summary>
	public int tier = 1;
	public EffectType effectType;
	public Condition condition;
	public Category category;
	/// <summary>
	/// Ids the character must already hold before this perk is offered; the constructor and the
	/// loader keep at most two.
	/// </summary>
	public List <string> requiredPerks = new List <string>();

	public string description;

	/// <summary>
	/// Filled only by the loader from the last field of a row.
	/// </summary>
	public string gameVersion;
	/// <summary>
	/// Current activation in a fight, recomputed by Update.
	/// </summary>
	public bool isActive;
	/// <summary>
	/// Set by InitForCombat to whether the condition is already met from character data alone; when
	/// true, Update keeps the perk active for the whole fight.
	/// </summary>
	public bool isActiveBeforeCombat;
	public int epicCost;
	/// <summary>
	/// Cached strength; the full constructor and the loader compute it, while the parameterless
	/// constructor leaves the default of 1.
	/// </summary>
	public float strength = 1.0f;

	/// <summary>
	/// Set by InitForCombat with a default of true, so it ends up false only for conditions that
	/// pre-combat data rules out, such as NonCombat or a clan mismatch; Update never evaluates
	/// in-fight conditions while it is false.
	/// </summary>
	bool allowedForCombat;

	/// <summary>
	/// Holds the text of the asset being parsed by GetPerksFromDisk and is reset to null after each
	/// asset.
	/// </summary>
	static string assetText;
	/// <summary>
	/// Symbol for one unconditional bonus point in GetBonusSummaryBar; the next constant marks one
	/// conditional point.
	/// </summary>
	public const string effectCharacter = "^";
	public const string effectConditionalCharacter = "∞";
	/// <summary>
	/// When unconditional plus conditional points exceed this, GetBonusSummaryBar prints the two
	/// numbers instead of symbols.
	/// </summary>
	public const int maxBarSize = 25;

	/// <summary>
	/// Full constructor that the other parameterized constructors and Get's copies go through. Null
	/// or empty requirements are dropped, and strength is computed last, after every field it reads
	/// has been set.
	/// </summary>
	public Perk (string id, Category category, string name, int tier, EffectType effectType, Condition condition, string requirement_1, string requirement_2, string description, int epicCost)
	{
		this.id = id;
		this.name = name;
		this.tier = tier;
		this.effectType = effectType;
		this.condition = condition;
		this.description = description;
		this.epicCost = epicCost;
		this.category = category;

		requiredPerks = new List <string>();
		if (requirement_1 != null && requirement_1 != string.Empty) {
			requiredPerks.Add (requirement_1);
		}
		if (requirement_2 != null && requirement_2 != string.Empty) {
			requiredPerks.Add (requirement_2);
		}

		//Refine to category based in prefix
		if (category == Category.Undefined && id.Substring (0, 3) == "eq_") {
			this.category = Category.Equipment;
		}

		// Throws for effect types that have no entry in effectTypeFactors, such as Personality.
		strength = GetEffectStrength (this);
	}

	/// <summary>
	/// Tier, effect and condition given, no requirements, epicCost 0.
	/// </summary>
	public Perk (string id, Category category, string name, int tier, EffectType effectType, Condition condition, string description) :
		this (id, category, name, tier, effectType, condition, string.Empty, string.Empty, description, 0)
	{
		
	}

	/// <summary>
	/// Same as the overload above, with an epic cost.
	/// </summary>
	public Perk (string id, Category category, string name, int tier, EffectType effectType, Condition condition, string description, int epicCost) :
		this (id, category, name, tier, effectType, condition, string.Empty, string.Empty, description, epicCost)
	{
		
	}

	/// <summary>
	/// Tier 1, EffectType.None and NonCombat, so strength comes out as 1 × 0 × 1 = 0 and the perk
	/// never activates in combat.
	/// </summary>
	public Perk (string id, Category category, string name, string description) :
		this (id, category, name, 1, EffectType.None, Condition.NonCombat, string.Empty, string.Empty, description, 0)
	{
		
	}

	/// <summary>
	/// Same inert perk as above, with an epic cost.
	/// </summary>
	public Perk (string id, Category category, string name, string description, int epicCost) :
		this (id, category, name, 1, EffectType.None, Condition.NonCombat, string.Empty, string.Empty, description, epicCost)
	{
		
	}

	/// <summary>
	/// Used by the loader, which assigns fields one by one; strength keeps its default and the eq_
	/// category rule is not applied here.
	/// </summary>
	public Perk ()
	{
		
	}

	/// <summary>
	/// Raised by Update with the perk and its warrior each time isActive changes value.
	/// </summary>
	public static event Action <Perk, IWarrior> PerkActivationChanged;

	/// <summary>
	/// Backing cache filled by LoadPerks; null until first read.
	/// </summary>
	static Dictionary <string, Perk> _perks;

	/// <summary>
	/// The first read loads every perk asset; assigning null makes the next read reload from disk.
	/// </summary>
	public static Dictionary<string, Perk> perks {
		get {
			if (_perks == null) {
				LoadPerks();
			}
			return _perks;
		}
		set {
			Perk._perks = value;
		}
	}

	/// <summary>
	/// Ids of the clan perks a player can have.
	/// </summary>
	public static readonly string[] playerClanPerks  = {
		"elk_clan",
		"eagle_clan",
		"bear_clan",
		"clanless",
	};

	/// <summary>
	/// Ids listed in this map and the two below are refused by IsAllowed, so they never show up in
	/// selectable lists even when the data files contain them.
	/// </summary>
	public static readonly Dictionary <Clan, string> clanPerks = new Dictionary <Clan, string> () {
		{Clan.Bear, "bear_clan"},
		{Clan.Clanless, "clanless"},
		{Clan.Darkness, "darkness_clan"},
		{Clan.Eagle, "eagle_clan"},
		{Clan.Elk, "elk_clan"},
		{Clan.Foreigner, "foreigner"},
	};

	public static readonly Dictionary <Religion, string> religionPerks = new Dictionary <Religion, string> () {
		{Religion.Christian, "christian"},
		{Religion.Pagan, "pagan"},
		{Religion.Worldly, "worldly"},
	};

	public static readonly Dictionary <Personality, string> personalityPerks = new Dictionary <Personality, string> () {
		{Personality.Conservative, "conservative"},
		{Personality.Friendly, "friendly"},
		{Personality.Impulsive, "impulsive"},
		{Personality.Loner, "loner"},
		{Personality.Moody, "moody"},
		{Personality.OpenMinded, "openminded"},
		{Personality.Organized, "organized"},
		{Personality.Selfish, "selfish"},
		{Personality.Social, "social"},
		{Personality.Stable, "stable"},
	};

	//Constants
	public static readonly int effectHealth = 1;
	public static readonly float effectSpeed = 0.05f;
	public static readonly int effectDamage = 1;
	public static readonly int effectDefense = 1;
	public static readonly float effectDefenseRecovery = 0.05f;
	public static readonly int effectDominance = 1;
	public static readonly float effectStamina = 1.0f;

	/// <summary>
	/// Returns a new Perk built from the cached record, or null for an unknown id, so callers can
	/// change combat state without touching the cache. The copy goes through the full constructor,
	/// which recomputes strength and applies the eq_ rule, keeps only the first two required perks,
	/// and leaves gameVersion unset.
	/// </summary>
	public static Perk Get (string perkId)
	{
		if (perks == null)
			LoadPerks ();
		
		if (perks.ContainsKey (perkId)) {
			Perk p = perks [perkId];
			string req_1 = string.Empty;
			string req_2 = string.Empty;
			if (p.requiredPerks != null) {
				if (p.requiredPerks.Count > 0)
					req_1 = p.requiredPerks [0];
				if (p.requiredPerks.Count > 1)
					req_2 = p.requiredPerks [1];
			}
			return new Perk (p.id, p.category, p.name, p.tier, p.effectType, p.condition,
				req_1, req_2, p.description, p.epicCost);
		}
		return null;
	}

	/// <summary>
	/// False for effects that don't change combat stats; anything not listed, including
	/// NegativeHealth, counts as a combat effect.
	/// </summary>
	public static bool IsCombatEffect (EffectType effect)
	{
		switch (effect) {
		case EffectType.None:
		case EffectType.Advance:
		case EffectType.DeathGlory:
		case EffectType.CombatGlory:
		case EffectType.Retreat:
		case EffectType.AllGlory:
		case EffectType.Money:
		case EffectType.Charisma:
		case EffectType.OpponentPreview:
		case EffectType.TitleGlory:
			return false;
		default:
			return true;
		}
	}

	/// <summary>
	/// Throws NullReferenceException for an unknown id, because Get returns null.
	/// </summary>
	public static string GetEffectText (string perkId)
	{
		return GetEffectText (Get (perkId).effectType, Get (perkId).condition, Get (perkId).tier);
	}
	
	public static string GetEffectText (Perk perk)
	{
		return GetEffectText (perk.effectType, perk.condition, perk.tier);
	}

	public static string GetEffectText (Perk perk, EffectTextFormat format)
	{
		return GetEffectText (perk.effectType, perk.condition, perk.tier, format);
	}

	/// <summary>
	/// Lists the home upgrades a character can build now: allowed Home perks that the character
	/// doesn't own and whose slot is free or holds an upgrade this perk replaces.
	/// </summary>
	public static List <Perk> GetAvailableBuildingPerkList (CharacterData character)
	{
		List <Perk> perkList = new List <Perk> ();
		
		foreach (Perk perk in perks.Values) {
			if (perk.category == Category.Home) {							
				//Compare to check if the level is correct
				if (Perk.IsAllowed (perk, character, false, false, false, true)) {

					//Check found slot
					bool isAvailable = true;
					// Only the first owned upgrade that has the same id or the same slot decides;
					// the loop stops there.
					foreach (Perk known in character.homeUpgrades) {
						if (known.id == perk.id) {
							isAvailable = false;
							break;
						} else if (HomeUpgrade.slotsById[known.id] == HomeUpgrade.slotsById[perk.id]) {
							// A same-slot upgrade of lower tier, or of equal tier that this perk
							// requires, lets the perk through as its successor; any other
							// same-slot upgrade blocks it. Example: owning a tier-1 upgrade in the
							// slot lets a tier-2 one be offered, but owning a tier-3 one blocks
							// it.
							if (known.tier < perk.tier || (known.tier == perk.tier && perk.requiredPerks.Contains(known.id))) {
								//Remove from the list the lower tier perk for the same slot
								perkList.Remove(known);
								break;
							} else {
								isAvailable = false;
								break;
							}
						}
					}

					if (isAvailable) {
						perkList.Add (perk);
					}
				}
			}
		}
		
		return perkList;
	}

	/// <summary>
	/// Every Home perk in the catalogue, with no character checks.
	/// </summary>
	public static List <Perk> GetAvailableBuildingPerkList ()
	{
		List <Perk> perkList = new List <Perk> ();
		
		foreach (KeyValuePair <string, Perk> perk in perks) {
			if (perk.Value.category == Category.Home) {							
				//Add to the list
				perkList.Add (perk.Value);
			}
		}
		
		return perkList;
	}

	/// <summary>
	/// Returns the sorted list.
	/// </summary>
	public static List <Perk> GetPerkList (CharacterData character)
	{
		return GetPerkList (character, true);
	}

	/// <summary>
	/// Collects the perks IsAllowed accepts for the character and splits them by unlock price: free
	/// ones (price 0 or less) and priced ones. With ordered false, only the free ones come back.
	/// </summary>
	public static List <Perk> GetPerkList (CharacterData character, bool ordered)
	{
		List <Perk> perkList = new List <Perk> ();

		List <Perk> defaultPerkList = new List<Perk> ();

		int price = 0;
		foreach (KeyValuePair <string, Perk> perk in perks) {
			if (IsAllowed (perk.Value, character)) {
				// Without a player instance the price is 0, so every allowed perk counts as free.
				if (Player.Instance != null) {
					price = UnlockManager.GetPerkPrice (perk.Value.id, Player.Instance.totalStats.totalGlory);
				} else {
					price = 0;
				}

				if (price <= 0) {
					perkList.Add (perk.Value);
				} else {
					defaultPerkList.Add (perk.Value);
				}
			}
		}

		// Insertion sort over the free perks: higher tier first; within a tier, more requirements
		// first; with equal requirements, a perk goes before the first one whose category is equal
		// or higher. Example: A (tier 2), B (tier 1), C (tier 2, one requirement) give [A], then
		// [A, B], then [C, A, B].
		if (ordered) {
			List<Perk> orderedPerkList = new List<Perk> ();
			bool added = false;

			for (int i = 0; i < perkList.Count; i++) {
				added = false;

				for (int o = 0; o < orderedPerkList.Count; o++) {
					if (perkList [i].tier > orderedPerkList [o].tier) {
						
						orderedPerkList.Insert (o, perkList [i]);
						added = true;
						break;
					} else if (perkList [i].tier == orderedPerkList [o].tier) {
						if (perkList [i].requiredPerks.Count > orderedPerkList [o].requiredPerks.Count) {
							orderedPerkList.Insert (o, perkList [i]);
							added = true;
							break;
						} else if (perkList [i].requiredPerks.Count == orderedPerkList [o].requiredPerks.Count &&
						          perkList [i].category <= orderedPerkList [o].category) {
							orderedPerkList.Insert (o, perkList [i]);
							added = true;
							break;
						}
					}
				}
				if (!added) {
					orderedPerkList.Add (perkList [i]);
				}
			}

			// Priced perks are added after the sort. Each one scans from the end and goes right
			// after the last perk priced strictly lower, or at the front if none is. Example: free
			// perks at 0, then X at 100 lands at the end and Y at 50 lands just before X. Priced
			// perks only exist when Player.Instance was non-null, so these lookups always have a
			// player.
			int price2 = 0;
			for (int i = 0; i < defaultPerkList.Count; i++) {
				price = UnlockManager.GetPerkPrice (defaultPerkList [i].id, Player.Instance.totalStats.totalGlory);
				added = false;
				for (int o = orderedPerkList.Count - 1; o >= 0; o--) {
					price2 = UnlockManager.GetPerkPrice (orderedPerkList [o].id, Player.Instance.totalStats.totalGlory);
					if (price2 < price) {
						orderedPerkList.Insert (o + 1, defaultPerkList [i]);
						added = true;
						break;
					}
				}
				if (!added) {
					orderedPerkList.Insert (0, defaultPerkList [i]);
				}
			}

			return orderedPerkList;

		} else {
			return perkList;
		}

		
	}

	/// <summary>
	/// Replaces the raw, still tokenized text.
	/// </summary>
	public void SetDescription (string description)
	{
		this.description = description;
	}

	/// <summary>
	/// Fills tokens in the description using the character's gender, or Male when no character is
	/// given.
	/// </summary>
	public string GetDescription (CharacterData character)
	{
		TokenReplacer.Options options = new TokenReplacer.Options ();
		if (character != null) {
			options.gender = character.gender;
		} else {
			options.gender = Gender.Male;
		}
		TokenReplacer tokenReplacer = new TokenReplacer (options);

		return tokenReplacer.Detokenize (this.description);
	}
	
	/// <summary>
	/// Allowed perks of exactly the given tier, in dictionary order.
	/// </summary>
	public static List <Perk> GetPerkList (CharacterData character, int tier)
	{
		List <Perk> perkList = new List <Perk> ();

		foreach (KeyValuePair<string, Perk> perk in perks) {
			if (perk.Value.tier == tier && IsAllowed (perk.Value, character)) {
				perkList.Add (perk.Value);
			}
		}
		
		return perkList;
	}
	
	/// <summary>
	/// Same filter as the overload above, returning ids.
	/// </summary>
	public static List <string> GetPerkIdList (CharacterData character, int tier)
	{
		List <string> perkList = new List <string> ();

		foreach (KeyValuePair<string, Perk> perk in perks) {
			if (perk.Value.tier == tier && IsAllowed (perk.Value, character)) {
				perkList.Add (perk.Value.id);
			}
		}
		
		return perkList;
	}

	/// <summary>
	/// Perk ids of one tier for an opponent's pick: only combat-relevant perks (not NonCombat, not
	/// CombatGlory) that the character doesn't already hold and that pass IsAllowed with every
	/// category flag off.
	/// </summary>
	public static List <string> GetOpponentPerkIdList (CharacterData character, int tier)
	{
		List <string> perkList = new List <string> ();
		
		foreach (KeyValuePair<string, Perk> perk in perks) {
			if (perk.Value.tier == tier && 
			    perk.Value.condition != Condition.NonCombat &&
			    perk.Value.effectType != Perk.EffectType.CombatGlory && !character.perks.Contains(perk.Value.id) &&
			    IsAllowed (perk.Value, character, false, false, false, false)) {

				perkList.Add (perk.Value.id);
			}
		}
		
		return perkList;
	}
	
	/// <summary>
	/// Uses the strictest rules: Epic, Adventure, Opponent and Home perks are all refused.
	/// </summary>
	public static bool IsAllowed (Perk perk, CharacterData character)
	{
		return IsAllowed (perk, character, false, false, false, false);
	}
	
	/// <summary>
	/// Checks run in order and the first failing one returns false: two refused conditions,
	/// category flags, retired clan/religion/personality ids, the character's tier, required perks,
	/// and finally whether the perk is already known.
	/// </summary>
	public static bool IsAllowed (Perk perk, CharacterData character, bool allowEpic, bool allowAdventure, bool allowOpponent, bool allowHome)
	{
		// These two conditions are refused outright, whatever flags are passed.
		if (perk.condition == Condition.AttackCarefulPower || perk.condition == Condition.VsAttackCarefulPower)
			return false;
		
		if (!allowEpic && perk.category == Category.Epic)
			return false;
		
		if (!allowAdventure && perk.category == Category.Adventure)
			return false;

		if (!allowOpponent && perk.category == Category.Opponent)
			return false;

		if (!allowHome && perk.category == Category.Home)
			return false;
		
		//Old perk!
		if (clanPerks.ContainsValue (perk.id))
			return false;
		
		//Old perk!
		if (religionPerks.ContainsValue (perk.id))
			return false;
		
		//Old perk!
		if (personalityPerks.ContainsValue (perk.id))
			return false;
		
		//If the user tier is lower, don't show
		if (character.Tier < perk.tier)
			return false;

		//If the perk has any required perk which the user don't have, don't show
		Perk req;
		// Null or empty entries are skipped; every other required id must be satisfied.
		foreach (string requiredPerk in perk.requiredPerks) {
			if (requiredPerk != null && requiredPerk != string.Empty) {
				req = Get (requiredPerk);
				// Get must find each required id, since its category is read without a null check.
				// A Home requirement is matched by id against homeUpgrades; any other is matched
				// against the ids in character.perks.
				if (req.category == Category.Home) {
					//Check sub category perk for homes (special case)
					if (character.homeUpgrades.FirstOrDefault(upgrade => upgrade.id == req.id) == null) {
						return false;
					}
				} else if (!character.perks.Contains(requiredPerk)) {
					return false;
				}
			}
		}
		
		//If the perk is already known, dont show
		if (character.perks.Contains (perk.id))
			return false;
		
		//All the checks alright? Then show!
		return true;
	}
	
	/// <summary>
	/// Full format, with both stat name and condition.
	/// </summary>
	public static string GetEffectText (EffectType effectType, Condition condition, int tier)
	{
		return GetEffectText (effectType, condition, tier, EffectTextFormat.Full);
	}

	/// <summary>
	/// Builds an effect phrase, then a condition phrase, from the strength formula. Example: a
	/// tier-1 Damage perk on AttackPower gives strength 1 × 1 × 2 = 2, so Full prints "+2 Damage to
	/// Power attack", NoEffectType prints "+2 to Power attack" and NoCondition prints "+2 Damage".
	/// </summary>
	public static string GetEffectText (EffectType effectType, Condition condition, int tier, EffectTextFormat format)
	{
		// Effect types with no case below (None, Personality, Unknown) add nothing, so the text
		// may start directly with the condition phrase.
		string text = string.Empty;

		//Type
		switch (effectType) {
		// These four effects have fixed sentences without a number, and format doesn't change
		// them.
		case EffectType.Advance:
			text += "Makes the warrior's movement more aggressive";
			break;
		case EffectType.Retreat:
			text += "Makes the warrior's movement more careful";
			break;
		case EffectType.Charisma:
			text += "Unlocks more dialogue options";
			break;
		case EffectType.OpponentPreview:
			text += "Makes opponent's perk selection visible";
			break;
		// Fraction-based effects print as percentages; a tier-1 Speed perk with Always shows
		// "+3%".
		case EffectType.Speed:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " speed";
			}
			break;
		case EffectType.StaminaRecovery:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " stamina recovery speed";
			}
			break;
		case EffectType.DefenseRecovery:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " defense recovery speed";
			}
			break;
		case EffectType.Money:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " money received";
			}
			break;
		// Flat stats print the raw float strength after a plus sign.
		case EffectType.Damage:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Damage";
			}
			break;
		case EffectType.Defense:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Defense";
			}
			break;
		case EffectType.Dominance:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Dominance";
			}
			break;
		case EffectType.Health:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Health";
			}
			break;
		case EffectType.ShieldDefense:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Defense while blocking";
			}
			break;
		case EffectType.Stamina:
			text += "+" + GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Stamina";
			}
			break;
		// All three glory types share one label and percentage form.
		case EffectType.DeathGlory:
		case EffectType.CombatGlory:
		case EffectType.AllGlory:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Glory from combat";
			}
			break;
		case EffectType.TitleGlory:
			text += GetPercentileStrenghtText(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Epiteth Glory";
			}
			break;
		// Strength is already negative here, so no plus sign: a tier-2 Always perk prints "-2
		// Health".
		case EffectType.NegativeHealth:
			text += GetEffectStrength(effectType, condition, tier);
			if (format != EffectTextFormat.NoEffectType) {
				text += " Health";
			}
			break;
		}

		//Condition
		if (format != EffectTextFormat.NoCondition) {
			// Always and NonCombat have no case, so unconditional perks get no suffix.
			switch (condition) {
			case Condition.AttackCarefulFast:
				text += " to Careful attack";
				break;
			case Condition.AttackCarefulPower:
				text += " to Careful Power attack";
				break;
			case Condition.AttackFast:
				text += " to Fast attack";
				break;
			case Condition.AttackPower:
				text += " to Power attack";
				break;
			case Condition.ShieldBash:
				text += " to Shield Bash";
				break;
			case Condition.VsAttackCarefulFast:
				text += " VS Careful attack";
				break;
			case Condition.VsAttackCarefulPower:
				text += " VS Careful Power attack";
				break;
			case Condition.VsAttackFast:
				text += " VS Fast attack";
				break;
			case Condition.VsAttackPower:
				text += " VS Power attack";
				break;
			case Condition.VsShieldBash:
				text += " VS Shield Bash";
				break;
			case Condition.Broken:
				text += " when Defense broken";
				break;
			case Condition.LowDefense:
				text += " when Defense low";
				break;
			case Condition.OpponentBroken:
				text += " when opponent's Defense broken";
				break;
			case Condition.OpponentLowDefense:
				text += " when opponent's Defense low";
				break;
			case Condition.Exhausted:
				text += " when exhausted";
				break;
			case Condition.Tired:
				text += " when tired";
				break;
			case Condition.NotTired:
				text += " when not tired";
				break;
			case Condition.OpponentExhausted:
				text += " when opponent exhausted";
				break;
			case Condition.OpponentTired:
				text += " when opponent tired";
				break;
			case Condition.First15Seconds:
				text += " for first 15 seconds";
				break;
			case Condition.Guard:
				text += " while blocking";
				break;
			case Condition.Losing:
				text += " when losing";
				break;
			case Condition.Winning:
				text += " when winning";
				break;
			case Condition.NeitherWinning:
				text += " when neither is winning";
				break;
			case Condition.NotWounded:
				text += " when not wounded";
				break;
			case Condition.Wounded:
				text += " when wounded";
				break;
			case Condition.OpponentNotWounded:
				text += " when opponent is not wounded";
				break;
			case Condition.OpponentWounded:
				text += " when opponent is wounded";
				break;
			case Condition.OnDeath:
				text += " on death";
				break;
			case Condition.OnGloriousDeath:
				text += " on Glorious death";
				break;
			case Condition.Opponent3SameAttacks:
				text += " when opponent uses same attack at least 3 times in a row";
				break;
			case Condition.Same3Attacks:
				text += " when using same attack at least 3 times in a row";
				break;
			case Condition.RandomIntervals:
				text += " at random intervals";
				break;
			case Condition.VsBearClan:
				text += " VS Bear Clan";
				break;
			case Condition.VsEagleClan:
				text += " VS Eagle Clan";
				break;
			case Condition.VsElkClan:
				text += " VS Elk Clan";
				break;
			case Condition.VsSameClan:
				text += " VS own clan";
				break;
			case Condition.VsOtherClan:
				text += " VS other major clans";
				break;
			case Condition.VsClanless:
				text += " VS Clanless";
				break;
			case Condition.VsChristian:
				text += " VS Christian";
				break;
			case Condition.VsPagan:
				text += " VS Pagan";
				break;
			case Condition.VsNonWarrior:
				text += " VS all but Warriors";
				break;
			case Condition.VsWarrior:
				text += " VS Warrior";
				break;
			case Condition.VsSameLevel:
				text += " VS opponents of same level";
				break;
			case Condition.VsStronger:
				text += " VS opponents of higher level";
				break;
			case Condition.VsWeaker:
				text += " VS opponents of lower level";
				break;
			case Condition.ForClanElk:
				text += " when fighting for the Elk Clan";
				break;
			case Condition.ForClanEagle:
				text += " when fighting for the Eagle Clan";
				break;
			case Condition.ForClanBear:
				text += " when fighting for the Bear Clan";
				break;
			case Condition.ForClanless:
				text += " when fighting for the clanless";
				break;
			case Condition.ForCompassion:
				text += " when fighting for Compassion";
				break;
			case Condition.ForFamily:
				text += " when fighting for Family";
				break;
			case Condition.ForGlory:
				text += " when fighting for Glory";
				break;
			case Condition.ForHonor:
				text += " when fighting for Honor";
				break;
			case Condition.ForPower:
				text += " when fighting for Power";
				break;
			case Condition.ForPride:
				text += " when fighting for Pride";
				break;
			case Condition.ForRomance:
				text += " when fighting for Romance";
				break;
			case Condition.ForSpite:
				text += " when fighting for Spite";
				break;
			case Condition.ForWealth:
				text += " when fighting for Wealth";
				break;
			case Condition.ForChristianity:
				text += " when fighting for Christianity";
				break;
			case Condition.ForPaganism:
				text += " when fighting for the Old Ways";
				break;
			case Condition.ForWorldly:
				text += " when fighting for worldliness";
				break;
			case Condition.ForSurvival:
				text += " when fighting for Survival";
				break;
			case Condition.VsDarkness:
				text += " against Darkness";
				break;
			case Condition.VsReligious:
				text += " against Christians and Pagans";
				break;
			case Condition.VsSpear:
				text += " against spears";
				break;
			case Condition.VsSword:
				text += " against swords";
				break;
			case Condition.VsAxe:
				text += " against axes";
				break;
			case Condition.VsMace:
				text += " against maces";
				break;
			}
		}

		return text;
	}

	/// <summary>
	/// Scales strength to a rounded percent. Example: a tier-2 StaminaRecovery perk on Tired gives
	/// 2 × 0.05 × 2 = 0.2, printed as "+20%".
	/// </summary>
	static string GetPercentileStrenghtText (EffectType effectType, Condition condition, int tier)
	{
		return "+" + Mathf.RoundToInt (100f * GetEffectStrength (effectType, condition, tier)) + "%";
	}

	/// <summary>
	/// One text line per combat stat, in a fixed order that GetSummaryTitles and GetSummaryBars
	/// also use, so the three strings can be shown side by side.
	/// </summary>
	public static string GetSummaryString (CharacterData character, CharacterData opponent, bool showZeroes, bool showConditionalZeroes)
	{
		string summary = string.Empty;
		
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Health, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Dominance, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Damage, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Defense, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.ShieldDefense, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.DefenseRecovery, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Speed, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.Stamina, showZeroes, showConditionalZeroes);
		GetBonusTextForSummary (ref summary, character, opponent, EffectType.StaminaRecovery, showZeroes, showConditionalZeroes);
		
		return summary;
	}
	
	/// <summary>
	/// Stat names for the summary lines; a name is emitted when the rounded unconditional or
	/// per-fight conditional bonus is positive, or when showZeroes is set.
	/// </summary>
	public static string GetSummaryTitles (CharacterData character, CharacterData opponent, bool showZeroes)
	{
		string summary = string.Empty;

		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Health, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Dominance, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Damage, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Defense, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.ShieldDefense, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.DefenseRecovery, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Speed, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.Stamina, showZeroes);
		GetBonusTitleForSummary (ref summary, character, opponent, EffectType.StaminaRecovery, showZeroes);
		
		return summary;
	}
	
	/// <summary>
	/// Bar lines in the same stat order as GetSummaryString.
	/// </summary>
	public static string GetSummaryBars (CharacterData character, CharacterData opponent, bool showZeroes)
	{
		string summary = string.Empty;
		
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Health, showZeroes, 1.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Dominance, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Damage, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Defense, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.ShieldDefense, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.DefenseRecovery, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Speed, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.Stamina, showZeroes, 0.0f);
		GetBonusSummaryBar (ref summary, character, opponent, EffectType.StaminaRecovery, showZeroes, 0.0f);
		
		return summary;
	}

	/// <summary>
	/// Rounds the raw bonus, so fractional stats such as Speed round to 0 here unless showZeroes is
	/// set.
	/// </summary>
	static void GetBonusTitleForSummary (ref string summary, CharacterData character, CharacterData opponent, EffectType effectType, bool showZeroes)
	{
		int alwaysValue = 0;
		int conditionalValue = 0;
		
		alwaysValue = Mathf.RoundToInt (GetAlwaysBonus (character, effectType));
		conditionalValue = Mathf.RoundToInt (GetConditionalBonus (character, effectType, opponent, true));
		
		if (alwaysValue > 0 || conditionalValue > 0 || showZeroes) {
			summary += GetEffectTypeTitle (effectType);
			
			summary += "\n";
		}
	}
	
	/// <summary>
	/// Draws one line of symbols per stat: unconditional points, then conditional ones. With an
	/// opponent, conditions already met before the fight move into the unconditional part, and the
	/// symbol part only shows conditions that can still switch on during the fight.
	/// </summary>
	static void GetBonusSummaryBar (ref string summary, CharacterData character, CharacterData opponent, EffectType effectType, bool showZeroes, float defaultValue)
	{
		float alwaysValue = 0;
		float conditionalValue = 0;
		
		if (opponent == null) {
			alwaysValue = GetAlwaysBonus (character, effectType);
			conditionalValue = GetConditionalBonus (character, effectType, null, false);
		} else {
			alwaysValue = GetAlwaysBonus (character, effectType) + GetConditionalBonus (character, effectType, opponent, true);
			conditionalValue = GetConditionalBonus (character, effectType, opponent, false);
		}
		
		int bonusPoints;
		if (effectTypeFactors [effectType] != 0) {
			// Dividing by the type factor turns the bonus back into points. Example: Speed level 2
			// gives a bonus of 0.06, and 0.06 / 0.03 = 2 points. A factor of 0 (only None) uses
			// the raw value instead of dividing.
			bonusPoints = Mathf.RoundToInt (alwaysValue / effectTypeFactors [effectType]);
		} else {
			bonusPoints = Mathf.RoundToInt (alwaysValue);
		}

		int conditionalBonusPoints;
		if (effectTypeFactors [effectType] != 0) {
			conditionalBonusPoints = Mathf.RoundToInt (conditionalValue / effectTypeFactors [effectType]);
		} else {
			conditionalBonusPoints = Mathf.RoundToInt (conditionalValue);
		}
		
		if (bonusPoints > 0 || conditionalBonusPoints > 0 || showZeroes) {
			// Too many points for a bar: prints, say, "20 + 8" instead.
			if (bonusPoints + conditionalBonusPoints > maxBarSize) {
				summary += bonusPoints + " + " + conditionalBonusPoints;
			} else {
				//Regular bar
				for (int i = 0; i < bonusPoints; i++) {
					summary += effectCharacter;
					// A space follows every fifth symbol, counting across both bars, so 3 regular
					// and 4 conditional points print "^^^∞∞ ∞∞".
					if (i % 5 == 4) {
						summary += " ";
					}
				}
				//Conditional bar
				for (int i = 0; i < conditionalBonusPoints; i++) {
					summary += effectConditionalCharacter;
					if ((i + bonusPoints) % 5 == 4) {
						summary += " ";
					}
				}
			}
			summary += "\n";
		}
	}
	
	/// <summary>
	/// Writes "Title +N (+M)" for a stat, with N the unconditional value and M the conditional one,
	/// in percent for fraction-based effects. The part in brackets shows when M &gt; 0 or
	/// showConditionalZeroes is set; the whole line shows when either value is positive or
	/// showZeroes is set.
	/// </summary>
	static void GetBonusTextForSummary (ref string summary, CharacterData character, CharacterData opponent, EffectType effectType, bool showZeroes, bool showConditionalZeroes)
	{
		int alwaysValue = 0;
		int conditionalValue = 0;
		
		if (effectType == EffectType.DeathGlory || effectType == EffectType.AllGlory || effectType == EffectType.CombatGlory 
		    || effectType == EffectType.DeathGlory || effectType == EffectType.DefenseRecovery || effectType == EffectType.Money
		    || effectType == EffectType.StaminaRecovery || effectType == EffectType.Speed) {

			// Without an opponent, M is the full potential of every conditional perk. With one,
			// conditions already met before the fight are added into N, and M keeps only those
			// that may switch on during combat. Example: Speed level 2 with no conditions gives
			// "Speed +6%".
			if (opponent == null) {
				alwaysValue = Mathf.RoundToInt (100f * GetAlwaysBonus (character, effectType));
				conditionalValue = Mathf.RoundToInt (100f * GetConditionalBonus (character, effectType, null, false));
			} else {
				alwaysValue = Mathf.RoundToInt (100f * (GetAlwaysBonus (character, effectType) + GetConditionalBonus (character, effectType, opponent, true)));
				conditionalValue = Mathf.RoundToInt (100f * GetConditionalBonus (character, effectType, opponent, false));
			}

			if (alwaysValue > 0 || conditionalValue > 0 || showZeroes) {
				summary += GetEffectTypeTitle (effectType) + " +" + alwaysValue + "%";
				if (conditionalValue > 0 || showConditionalZeroes) {
					summary += " (+" + conditionalValue + "%)";
				}
				summary += "\n";
			}
		} else {
		
			// Flat stats round the bonus itself; Health level 3 with no conditional perks gives
			// "Health +3".
			if (opponent == null) {
				//Without an opponent, there's only a single check
				alwaysValue = Mathf.RoundToInt (GetAlwaysBonus (character, effectType));
				conditionalValue = Mathf.RoundToInt (GetConditionalBonus (character, effectType, null, false));
			} else {
				alwaysValue = Mathf.RoundToInt (GetAlwaysBonus (character, effectType) + GetConditionalBonus (character, effectType, opponent, true));
				conditionalValue = Mathf.RoundToInt (GetConditionalBonus (character, effectType, opponent, false));
			}
			
			if (alwaysValue > 0 || conditionalValue > 0 || showZeroes) {
				summary += GetEffectTypeTitle (effectType) + " +" + alwaysValue;
				if (conditionalValue > 0 || showConditionalZeroes) {
					summary += " (+" + conditionalValue + ")";
				}
				summary += "\n";
			}
		}
	}

	/// <summary>
	/// Money shows as "Wealth"; types without a case show as "Other".
	/// </summary>
	public static string GetEffectTypeTitle (EffectType effectType)
	{
		switch (effectType) {
		case EffectType.AllGlory:
			return "All Glory";
		case EffectType.CombatGlory:
			return "Combat Glory";
		case EffectType.Damage:
			return "Damage";
		case EffectType.DeathGlory:
			return "Death Glory";
		case EffectType.TitleGlory:
			return "Epiteth Glory";
		case EffectType.Defense:
			return "Defense";
		case EffectType.DefenseRecovery:
			return "Defense Recovery";
		case EffectType.Dominance:
			return "Dominance";
		case EffectType.Health:
			return "Health";
		case EffectType.Money:
			return "Wealth";
		case EffectType.ShieldDefense:
			return "Shield Defense";
		case EffectType.Speed:
			return "Speed";
		case EffectType.Stamina:
			return "Stamina";
		case EffectType.StaminaRecovery:
			return "Stamina Recovery";
		default:
			return "Other";
		}
	}
	
	/// <summary>
	/// Level times the type factor; the type needs an entry in effectTypeFactors.
	/// </summary>
	public static float GetAlwaysBonus (CharacterData data, EffectType effectType)
	{
		return GetAlwaysLevel (data, effectType) * effectTypeFactors [effectType];
	}

	/// <summary>
	/// Sums the tiers of Always perks of the requested type across learned perks, equipment perks
	/// and home upgrades, then adds the aging effect. Learned perks are ids looked up through Get,
	/// and unknown ids are skipped; the other two lists already hold Perk objects.
	/// </summary>
	public static int GetAlwaysLevel (CharacterData data, EffectType effectType)
	{
		int value = 0;

		if (effectType == EffectType.Health) {
			// Health starts at 1, so a character with one tier-2 Always Health perk has level 3.
			value = 1; //Min Value for health
		}

		Perk perk;
		for (int i = 0; i < data.perks.Count; i++) {
			perk = Perk.Get (data.perks [i]);
			if (perk != null) {
				if (perk.effectType == effectType) {
					if (perk.condition == Condition.Always) {
						value += perk.tier;
					}
				} else if (effectType == EffectType.Health) {
					if (perk.effectType == EffectType.NegativeHealth) {
						value += perk.tier;
					}
				}
			}
		}

		for (int i = 0; i < data.equipmentPerks.Count; i++) {
			perk = data.equipmentPerks [i];
			if (perk != null) {
				if (perk.effectType == effectType) {
					if (perk.condition == Condition.Always) {
						value += perk.tier;
					}
				} else if (effectType == EffectType.Health) {
					if (perk.effectType == EffectType.NegativeHealth) {
						value += perk.tier;
					}
				}
			}
		}

		for (int i = 0; i < data.homeUpgrades.Count; i++) {
			perk = data.homeUpgrades [i];
			if (perk != null) {
				if (perk.effectType == effectType) {
					if (perk.condition == Condition.Always) {
						value += perk.tier;
					}
				} else if (effectType == EffectType.Health) {
					if (perk.effectType == EffectType.NegativeHealth) {
						value += perk.tier;
					}
				}
			}
		}

		// Aging adds a level only once it is above zero; the amount comes from
		// Aging.GetAgeEffectLevel.
		if (data.aging > 0) {
			value += Aging.GetAgeEffectLevel (data.aging, effectType);
		}
		
		return value;

	}

	/// <summary>
	/// Conditional level times the type factor; the condition weight is already in the level.
	/// </summary>
	public static float GetConditionalBonus (CharacterData data, EffectType effectType, CharacterData opponent, bool perFight)
	{
		return GetConditionalLevel (data, effectType, opponent, perFight) * effectTypeFactors [effectType];
	}

	/// <summary>
	/// Sums tier × condition factor for perks of the type whose condition is neither Always nor
	/// NonCombat. Without an opponent every such perk counts. With an opponent, perFight true
	/// counts only conditions already met from character data, and perFight false counts only those
	/// not yet met that could still hold during combat. Example: a tier-1 AttackPower Damage perk
	/// adds 1 × 2 = 2, and with an opponent it counts only when perFight is false.
	/// </summary>
	public static float GetConditionalLevel (CharacterData data, EffectType effectType, CharacterData opponent = null, bool perFight = false)
	{
		float value = 0;

		Perk perk;
		for (int i = 0; i < data.perks.Count; i++) {
			perk = Perk.Get (data.perks [i]);

			if (perk != null && perk.effectType == effectType) {
				
				if (perk.condition != Perk.Condition.Always &&
				    perk.condition != Perk.Condition.NonCombat) {

					if (opponent == null) {
						value += (perk.tier * effectConditionFactors [perk.condition]);
					} else if (perFight) {
						// The default false means in-fight-only conditions don't count here; only
						// ones decided by character data do.
						if (perk.IsActiveBeforeCombat (data, opponent, false)) {
							value += (perk.tier * effectConditionFactors [perk.condition]);
						}
					} else {
						// Not met with default false but passing with default true means the
						// result depends on the fight, such as an attack-type condition.
						if (!perk.IsActiveBeforeCombat (data, opponent, false) &&
						    perk.IsActiveBeforeCombat (data, opponent, true)) {
							value += (perk.tier * effectConditionFactors [perk.condition]);
						}
					}
				}
			}
		}

		for (int i = 0; i < data.equipmentPerks.Count; i++) {
			perk = data.equipmentPerks [i];
			
			if (perk != null && perk.effectType == effectType) {

				if (perk.condition != Perk.Condition.Always &&
				    perk.condition != Perk.Condition.NonCombat) {
					if (opponent == null) {
						value += (perk.tier * effectConditionFactors [perk.condition]);
					} else if (perFight) {
						if (perk.IsActiveBeforeCombat (data, opponent, false)) {
							value += (perk.tier * effectConditionFactors [perk.condition]);
						}
					} else {
						if (!perk.IsActiveBeforeCombat (data, opponent, false) &&
						    perk.IsActiveBeforeCombat (data, opponent, true)) {
							value += (perk.tier * effectConditionFactors [perk.condition]);
						}
					}
				}
			}
		}

		for (int i = 0; i < data.homeUpgrades.Count; i++) {
			perk = data.homeUpgrades [i];
			
			if (perk != null && perk.effectType == effectType) {
				if (perk.condition != Perk.Condition.Always &&
				    perk.condition != Perk.Condition.NonCombat) {

					if (opponent == null) {
						value += (perk.tier * effectConditionFactors [perk.condition]);
					} else if (perFight ? perk.IsActiveBeforeCombat (data, opponent, false) : !perk.IsActiveBeforeCombat (data, opponent, false) && perk.IsActiveBeforeCombat (data, opponent, true)) {
						value += (perk.tier * effectConditionFactors [perk.condition]);
					}
				}
			}
		}
		
		return value;
	}

	/// <summary>
	/// Parses every TextAsset under the Resources folder Perks into a new dictionary keyed by id.
	/// Each line is one perk with pipe-separated fields: id, category number, tier, name, effect
	/// type name, condition name, two requirement ids, description, epic cost and game version.
	/// </summary>
	public static Dictionary<string, Perk> GetPerksFromDisk ()
	{
		Dictionary<string, Perk> newPerks = new Dictionary<string, Perk> ();
		
		UnityEngine.Object[] assets = Resources.LoadAll ("Perks", typeof(TextAsset));
		
		TextAsset txt;
		for (int o = 0; o < assets.Length; o++) {
			txt = assets [o] as TextAsset;
			assetText = txt.text;
			
			// With CRLF line endings the carriage return stays on the last field, gameVersion.
			string[] lines = assetText.Split ('\n');
			
			foreach (string rec in lines) {
				String[] fields = rec.Split ('|');
				
				// Skips blank and short lines. A line with five or more fields must have all
				// eleven, because parsing reads up to the last field.
				if (fields.Length < 5)
					continue;
				
				// In a debug build a wrong field count is logged, but parsing of the line still
				// goes on.
				if (fields.Length != 11 && Debug.isDebugBuild)
					Debug.LogError ("incorrect number of fields in " + txt.name + " " + fields.Length + " instead of 11");
				
				Perk newrecord = new Perk ();
				
				int curfield = 0;
				
				newrecord.id = fields [curfield++];
				
				int catInt;
				// A category or tier that isn't a number keeps the default (Undefined, tier 1).
				if (Int32.TryParse (fields [curfield++], out catInt))
					newrecord.category = (Category)catInt;
				
				int value;
				if (Int32.TryParse (fields [curfield++], out value))
					newrecord.tier = value;
				
				newrecord.name = fields [curfield++];

				// Enum.Parse throws on a name that isn't in the enum, which aborts the whole load.
				newrecord.effectType = (EffectType)Enum.Parse (typeof(EffectType), fields [curfield++], true);
				newrecord.condition = (Condition)Enum.Parse (typeof(Condition), fields [curfield++], true);

				newrecord.requiredPerks = new List <string> ();
				// An empty requirement field adds nothing, so a perk keeps zero, one or two
				// requirements.
				if (fields [curfield].Length > 0) {
					newrecord.requiredPerks.Add (fields [curfield]);
				}
				curfield++;
				if (fields [curfield].Length > 0) {
					newrecord.requiredPerks.Add (fields [curfield]);
				}
				curfield++;

				// A literal backslash-n in the data becomes a real line break.
				newrecord.description = fields[curfield++].Replace("\\n", "\n");
				Int32.TryParse (fields [8], out newrecord.epicCost);

				if (Int32.TryParse (fields [curfield++], out value))
					newrecord.epicCost = value;
				
				newrecord.gameVersion = fields [curfield++];

				// Computed here because the parameterless constructor doesn't compute it.
				newrecord.strength = GetEffectStrength (newrecord);

				// Dictionary.Add throws on a duplicate id across all assets.
				newPerks.Add (newrecord.id, newrecord);
			}
			assetText = null;
		}
		
		assets = null;
		
		//Clean resource memory usage
		Resources.UnloadUnusedAssets ();
		
		return newPerks;
	}

	/// <summary>
	/// Replaces the whole cache; Perk objects handed out earlier by Get are separate copies and
	/// keep their values.
	/// </summary>
	public static void LoadPerks ()
	{
		perks = GetPerksFromDisk ();
	}

	public static float GetEffectStrength (Perk perk)
	{
		return GetEffectStrength (perk.effectType, perk.condition, perk.tier);
	}

	/// <summary>
	/// Signed strength from tier and both factors. Example: tier 3 Defense on Guard gives 3 × 1 × 3
	/// = 9; tier 2 NegativeHealth on Always gives -2.
	/// </summary>
	public static float GetEffectStrength (EffectType effectType, Condition condition, int tier)
	{
		if (effectType == EffectType.NegativeHealth) {
			return -tier * effectTypeFactors [effectType] * effectConditionFactors [condition];
		} else {
			return tier * effectTypeFactors [effectType] * effectConditionFactors [condition];
		}
	}

	public static float GetEffectStrengthNormalized (Perk perk)
	{
		return GetEffectStrengthNormalized (perk.effectType, perk.condition, perk.tier);
	}

	/// <summary>
	/// Same as GetEffectStrength without the type factor, so values of different stats can be
	/// compared; tier 3 on Guard gives 9 whatever the type.
	/// </summary>
	public static float GetEffectStrengthNormalized (EffectType effectType, Condition condition, int tier)
	{
		if (effectType == EffectType.NegativeHealth) {
			return -tier * effectConditionFactors [condition];
		} else {
			return tier * effectConditionFactors [condition];
		}
	}

	/// <summary>
	/// Adds the strengths of every perk of the type, whatever its condition, giving the most the
	/// list could give if every condition held.
	/// </summary>
	public static float GetMaximumEffectStrength (EffectType effectType, List <Perk> perks)
	{
		float effectStrength = 0f;
		
		for (int i = 0; i < perks.Count; i++) {
			if (perks [i].effectType == effectType) {
				effectStrength += GetEffectStrength (perks [i]);
			}
		}
		
		return effectStrength;
	}

	/// <summary>
	/// Id version; ids that Get doesn't find are skipped.
	/// </summary>
	public static float GetMaximumEffectStrength (EffectType effectType, List <string> perks)
	{
		float effectStrength = 0f;
		
		for (int i = 0; i < perks.Count; i++) {
			Perk perk = Perk.Get(perks[i]);
			if (perk != null) {
				if (perk.effectType == effectType) {
					effectStrength += GetEffectStrength (perk);
				}
			}
		}
		
		return effectStrength;
	}

	/// <summary>
	/// Combined ceiling over learned perks, equipment perks and home upgrades.
	/// </summary>
	public static float GetMaximumEffectStrength (EffectType effectType, CharacterData data)
	{
		float effectStrength = 0f;
		effectStrength += GetMaximumEffectStrength(effectType, data.perks);
		effectStrength += GetMaximumEffectStrength(effectType, data.equipmentPerks);
		effectStrength += GetMaximumEffectStrength(effectType, data.homeUpgrades);
		return effectStrength;
	}

	/// <summary>
	/// Must run on a perk copy before Update. The first call uses default true to find whether the
	/// condition could hold in this matchup; the second uses default false to find whether it is
	/// already met for certain.
	/// </summary>
	public void InitForCombat (IWarrior warrior, IWarrior opponent)
	{
		allowedForCombat = this.IsActiveBeforeCombat (warrior.characterData, opponent != null ? opponent.characterData : null);
		isActiveBeforeCombat = this.IsActiveBeforeCombat (warrior.characterData, opponent != null ? opponent.characterData : null, false);
	}

	/// <summary>
	/// Recomputes isActive once per call. Always or pre-combat-met perks stay on; otherwise
	/// in-fight conditions are checked only when allowed and the game isn't paused, and while
	/// paused the last value is kept. Null warrior or opponent leaves everything unchanged.
	/// </summary>
	public void Update (IWarrior warrior, IWarrior opponent)
	{
		if (warrior == null || opponent == null)
			return;
		
		bool oldValue = isActive;
		if (condition == Condition.Always || isActiveBeforeCombat) {
			isActive = true;
		} else if (allowedForCombat && condition != Condition.Always && !Game.IsPaused) {
			isActive = IsActiveDuringCombat (warrior, opponent);
		}

		// Fires only on a real change, so listeners see each transition once.
		if (oldValue != isActive && PerkActivationChanged != null) {
			PerkActivationChanged (this, warrior);
		}
	}

	/// <summary>
	/// Default true: conditions that character data can't decide count as possibly active.
	/// </summary>
	public bool IsActiveBeforeCombat (CharacterData character, CharacterData opponent)
	{
		return IsActiveBeforeCombat (this.condition, character,  opponent, true);
	}

	public bool IsActiveBeforeCombat (CharacterData character, CharacterData opponent, bool defaultValue)
	{
		return IsActiveBeforeCombat (this.condition, character,  opponent, defaultValue);
	}

	/// <summary>
	/// Decides a condition from character data alone. Conditions with no case here, such as attack
	/// types or Tired, return defaultValue, which lets callers ask for either "maybe" (true) or
	/// "certainly" (false). A null opponent makes every opponent-based condition false, except
	/// OpponentWounded and OpponentNotWounded, which fall back to defaultValue.
	/// </summary>
	public static bool IsActiveBeforeCombat (Condition condition, CharacterData character, CharacterData opponent, bool defaultValue)
	{
		bool active = defaultValue;
		
		switch (condition) {
		case Condition.Always:
			active = true;
			break;
		case Condition.NonCombat:
			active = false;
			break;
		case Condition.VsBearClan:
			active = opponent != null && opponent.clan == Clan.Bear;
			break;
		case Condition.VsChristian:
			active = opponent != null && opponent.religion == Religion.Christian;
			break;
		case Condition.VsClanless:
			active = opponent != null && opponent.clan == Clan.Clanless;
			break;
		case Condition.VsEagleClan:
			active = opponent != null && opponent.clan == Clan.Eagle;
			break;
		case Condition.VsElkClan:
			active = opponent != null && opponent.clan == Clan.Elk;
			break;
		case Condition.VsNonWarrior:
			// Opponents are told apart by whether their perk ids include "warrior".
			active = opponent != null && !opponent.perks.Contains ("warrior");
			break;
		case Condition.VsOtherClan:
			// Active only against Bear, Eagle or Elk opponents whose clan differs from the
			// character's, so a Bear opponent counts for an Elk character but not for a Bear one.
			active = opponent != null && opponent.clan != Clan.Foreigner && opponent.clan != character.clan
				&& (opponent.clan == Clan.Bear || opponent.clan == Clan.Eagle || opponent.clan == Clan.Elk);
			break;
		case Condition.VsPagan:
			active = opponent != null && opponent.religion == Religion.Pagan;
			break;
		case Condition.VsSameClan:
			active = opponent != null && opponent.clan == character.clan;
			break;
		case Condition.VsSameLevel:
			active = opponent != null && opponent.level == character.level;
			break;
		case Condition.VsStronger:
			active = opponent != null && opponent.level > character.level;
			break;
		case Condition.VsWarrior:
			active = opponent != null && opponent.perks.Contains ("warrior");
			break;
		case Condition.VsWeaker:
			active = opponent != null && opponent.level < character.level;
			break;
		case Condition.ForClanElk:
		case Condition.ForClanEagle:
		case Condition.ForClanBear:
		case Condition.ForClanless:
		case Condition.ForCompassion:
		case Condition.ForFamily:
		case Condition.ForGlory:
		case Condition.ForHonor:
		case Condition.ForPower:
		case Condition.ForPride:
		case Condition.ForRomance:
		case Condition.ForSpite:
		case Condition.ForSurvival:
		case Condition.ForWealth:
		case Condition.ForChristianity:
		case Condition.ForPaganism:
		case Condition.ForWorldly:
			// Resolved from the motivation tags on the player's last adventure choice.
			active = CombatIsForCause(condition);
			break;
		case Condition.Wounded:
			// Uses lasting wounds from character data; when the character has none, the caller's
			// default decides, unlike the in-fight check, which compares health.
			active = character.wounds > 0 ? true : defaultValue;
			break;
		case Condition.NotWounded:
			active = character.wounds > 0 ? false : defaultValue;
			break;
		case Condition.OpponentWounded:
			// Wounds decide only when an opponent is given and has some; otherwise the default is
			// used.
			active = opponent != null && opponent.wounds > 0 ? true : defaultValue;
			break;
		case Condition.OpponentNotWounded:
			active = opponent != null && opponent.wounds > 0 ? false : defaultValue;
			break;
		case Condition.VsDarkness:
			active = opponent != null && opponent.clan == Clan.Darkness;
			break;
		case Condition.VsReligious:
			active = opponent != null && (opponent.religion == Religion.Pagan || opponent.religion == Religion.Christian);
			break;
		case Condition.VsAxe:
			active = false;
			if (opponent != null) {
				// Matches any selected equipment id containing the substring, so a single matching
				// item is enough.
				for (int i = 0; i < opponent.selectedEquipment.Count; i++) {
					if (opponent.selectedEquipment[i].Contains("axe_")) {
						active = true;
						break;
					}
				}
			}
			break;
		case Condition.VsSpear:
			active = false;
			if (opponent != null) {
				for (int i = 0; i < opponent.selectedEquipment.Count; i++) {
					if (opponent.selectedEquipment[i].Contains("spear_")) {
						active = true;
						break;
					}
				}
			}
			break;
		case Condition.VsSword:
			active = false;
			if (opponent != null) {
				for (int i = 0; i < opponent.selectedEquipment.Count; i++) {
					if (opponent.selectedEquipment[i].Contains("sword")) {
						active = true;
						break;
					}
				}
			}
			break;
		case Condition.VsMace:
			active = false;
			if (opponent != null) {
				for (int i = 0; i < opponent.selectedEquipment.Count; i++) {
					if (opponent.selectedEquipment[i].Contains("mace_")) {
						active = true;
						break;
					}
				}
			}
			break;
		case Condition.OnDeath:
			// True once the character is no longer alive.
			active = !character.isAlive;
			break;
		
		}
		return active;
	}

	/// <summary>
	/// Maps a For* condition to its motivation tag and reports whether the last adventure choice
	/// carries that tag. Returns false for other conditions, when there is no player data, or when
	/// the choice can't be found.
	/// </summary>
	static bool CombatIsForCause (Condition condition)
	{
		Adventure.Tag tag = Adventure.Tag.Nothing;

		if (condition == Condition.ForClanElk) {
			tag = Adventure.Tag.MotivationClanElk;
		} else if (condition == Condition.ForClanEagle) {
			tag = Adventure.Tag.MotivationClanEagle;
		} else if (condition == Condition.ForClanBear) {
			tag = Adventure.Tag.MotivationClanBear;
		} else if (condition == Condition.ForClanless) {
			tag = Adventure.Tag.MotivationClanless;
		} else if (condition == Condition.ForCompassion) {
			tag = Adventure.Tag.MotivationCompassion;
		} else if (condition == Condition.ForFamily) {
			tag = Adventure.Tag.MotivationFamily;
		} else if (condition == Condition.ForGlory) {
			tag = Adventure.Tag.MotivationGlory;
		} else if (condition == Condition.ForHonor) {
			tag = Adventure.Tag.MotivationHonor;
		} else if (condition == Condition.ForPower) {
			tag = Adventure.Tag.MotivationPower;
		} else if (condition == Condition.ForPride) {
			tag = Adventure.Tag.MotivationPride;
		} else if (condition == Condition.ForRomance) {
			tag = Adventure.Tag.MotivationRomance;
		} else if (condition == Condition.ForSpite) {
			tag = Adventure.Tag.MotivationSpite;
		} else if (condition == Condition.ForSurvival) {
			tag = Adventure.Tag.MotivationSurvival;
		} else if (condition == Condition.ForWealth) {
			tag = Adventure.Tag.MotivationWealth;
		} else if (condition == Condition.ForChristianity) {
			tag = Adventure.Tag.MotivationChristian;
		} else if (condition == Condition.ForPaganism) {
			tag = Adventure.Tag.MotivationPagan;
		} else if (condition == Condition.ForWorldly) {
			tag = Adventure.Tag.MotivationWorldly;
		} else {
			return false;
		}

		// The last adventure id, screen and choice are read from the player data to look the
		// choice up.
		if (Player.GetPlayerData() != null) {
			//Get the last choice to check tags
			AdventureChoice choice = AdventureFactory.GetChoice (Player.GetPlayerData().lastAdventureId,
				Player.GetPlayerData().lastScreen, Player.GetPlayerData().lastChoice);
			
			if (choice != null) {

				for (int i = 0; i < choice.tags.Length; i++) {
					if (choice.tags [i] == tag) {
						return true;
					}
				}
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Checks a condition against live combat state. Default is true, so conditions without a case
	/// (Always and those decided before the fight, such as clan ones) don't block the perk; Update
	/// only gets here when InitForCombat found them possible.
	/// </summary>
	public bool IsActiveDuringCombat (IWarrior warrior, IWarrior opponent)
	{
		bool active = true;
		
		switch (condition) {
		case Condition.NonCombat:
			active = false;
			break;
		case Condition.AttackCarefulFast:
			active = warrior.state == Warrior.State.Attacking && warrior.attack.type == Attack.Type.CarefulFast;
			break;
		case Condition.AttackCarefulPower:
			active = warrior.state == Warrior.State.Attacking && warrior.attack.type == Attack.Type.CarefulPower;
			break;
		case Condition.AttackFast:
			active = warrior.state == Warrior.State.Attacking && warrior.attack.type == Attack.Type.Fast;
			break;
		case Condition.AttackPower:
			active = warrior.state == Warrior.State.Attacking && warrior.attack.type == Attack.Type.Power;
			break;
		case Condition.ShieldBash:
			active = warrior.state == Warrior.State.Attacking && warrior.attack.type == Attack.Type.Bash;
			break;
		case Condition.VsAttackCarefulFast:
			active = opponent.state == Warrior.State.Attacking && opponent.attack.type == Attack.Type.CarefulFast;
			break;
		case Condition.VsAttackCarefulPower:
			active = opponent.state == Warrior.State.Attacking && opponent.attack.type == Attack.Type.CarefulPower;
			break;
		case Condition.VsAttackFast:
			active = opponent.state == Warrior.State.Attacking && opponent.attack.type == Attack.Type.Fast;
			break;
		case Condition.VsAttackPower:
			active = opponent.state == Warrior.State.Attacking && opponent.attack.type == Attack.Type.Power;
			break;
		case Condition.VsShieldBash:
			active = opponent.state == Warrior.State.Attacking && opponent.attack.type == Attack.Type.Bash;
			break;
		case Condition.Broken:
			active = warrior.IsBroken;
			break;
		case Condition.Exhausted:
			active = warrior.IsExhausted;
			break;
		case Condition.First15Seconds:
			// Active up to and including 15 seconds of combat time, and never when no combat
			// instance exists.
			active = Combat.Instance != null && Combat.Instance.combatTime <= 15.0f;
			break;
		case Condition.Guard:
			active = warrior.IsGuardUp;
			break;
		case Condition.Losing:
			active = warrior.IsLosing;
			break;
		case Condition.LowDefense:
			active = warrior.IsDefenseLow;
			break;
		case Condition.NotTired:
			active = !warrior.IsTired;
			break;
		case Condition.NotWounded:
			active = warrior.combatData.health >= warrior.combatData.baseHealth;
			break;
		case Condition.OnDeath:
			active = !warrior.characterData.isAlive;
			break;
		case Condition.OnGloriousDeath:
			active = false; //Use always for this condition (much dependent with outer code)
			break;
		case Condition.Opponent3SameAttacks:
			// The three most recent attacks must be equal; fewer than three recorded attacks means
			// inactive.
			active = opponent.lastAttacks != null && opponent.lastAttacks.Count >= 3 &&
				opponent.lastAttacks [0] == opponent.lastAttacks [1] && opponent.lastAttacks [1] == opponent.lastAttacks [2];
			break;
		case Condition.OpponentBroken:
			active = opponent.IsBroken;
			break;
		case Condition.OpponentExhausted:
			active = opponent.IsExhausted;
			break;
		case Condition.OpponentLowDefense:
			active = opponent.IsDefenseLow;
			break;
		case Condition.OpponentNotWounded:
			active = opponent.combatData.health >= opponent.combatData.baseHealth;
			break;
		case Condition.OpponentTired:
			active = opponent.IsTired;
			break;
		case Condition.OpponentWounded:
			active = opponent.combatData.health < opponent.combatData.baseHealth;
			break;
		case Condition.RandomIntervals:
			active = warrior.randomActive;
			break;
		case Condition.Same3Attacks:
			active = warrior.lastAttacks != null && warrior.lastAttacks.Count >= 3 &&
				warrior.lastAttacks [0] == warrior.lastAttacks [1] && warrior.lastAttacks [1] == warrior.lastAttacks [2];
			break;
		case Condition.Tired:
			active = warrior.IsTired;
			break;
		case Condition.Winning:
			active = warrior.IsWinning;
			break;
		case Condition.NeitherWinning:
			active = !warrior.IsWinning && !opponent.IsWinning;
			break;
		case Condition.Wounded:
			active = warrior.combatData.health < warrior.combatData.baseHealth;
			break;
		case Condition.VsAxe:
			// In a fight the weapon class is checked, whereas the pre-combat check matches
			// equipment ids by substring.
			active = opponent.WeaponClass == WeaponClass.Axe;
			break;
		case Condition.VsSpear:
			active = opponent.WeaponClass == WeaponClass.Spear;
			break;
		case Condition.VsSword:
			active = opponent.WeaponClass == WeaponClass.Sword;
			break;
		case Condition.VsMace:
			active = opponent.WeaponClass == WeaponClass.Mace;
			break;
		}
		
		return active;
	}

	/// <summary>
	/// Covers only conditions that depend on the live situation; anything else, including attack
	/// types and Always, returns false. Unlike IsActiveDuringCombat, First15Seconds expects
	/// Combat.Instance to exist.
	/// </summary>
	public bool IsActiveSituation (Warrior warrior, Warrior opponent)
	{
		bool active = false;
		
		switch (condition) {
		case Condition.Broken:
			active = warrior.IsBroken;
			break;
		case Condition.Exhausted:
			active = warrior.IsExhausted;
			break;
		case Condition.First15Seconds:
			active = Combat.Instance.combatTime <= 15.0f;
			break;
		case Condition.Guard:
			active = warrior.IsGuardUp;
			break;
		case Condition.Losing:
			active = warrior.IsLosing;
			break;
		case Condition.LowDefense:
			active = warrior.IsDefenseLow;
			break;
		case Condition.NotTired:
			active = !warrior.IsTired;
			break;
		case Condition.NotWounded:
			active = warrior.combatData.health >= warrior.combatData.baseHealth;
			break;
		case Condition.Opponent3SameAttacks:
			active = opponent.lastAttacks != null && opponent.lastAttacks.Count >= 3 &&
				opponent.lastAttacks [0] == opponent.lastAttacks [1] && opponent.lastAttacks [1] == opponent.lastAttacks [2];
			break;
		case Condition.OpponentBroken:
			active = opponent.IsBroken;
			break;
		case Condition.OpponentExhausted:
			active = opponent.IsExhausted;
			break;
		case Condition.OpponentLowDefense:
			active = opponent.IsDefenseLow;
			break;
		case Condition.OpponentNotWounded:
			active = opponent.combatData.health >= opponent.combatData.baseHealth;
			break;
		case Condition.OpponentTired:
			active = opponent.IsTired;
			break;
		case Condition.OpponentWounded:
			active = opponent.combatData.health < opponent.combatData.baseHealth;
			break;
		case Condition.RandomIntervals:
			active = warrior.randomActive;
			break;
		case Condition.Same3Attacks:
			active = warrior.lastAttacks != null && warrior.lastAttacks.Count >= 3 &&
				warrior.lastAttacks [0] == warrior.lastAttacks [1] && warrior.lastAttacks [1] == warrior.lastAttacks [2];
			break;
		case Condition.Tired:
			active = warrior.IsTired;
			break;
		case Condition.Winning:
			active = warrior.IsWinning;
			break;
		case Condition.NeitherWinning:
			active = !warrior.IsWinning && !opponent.IsWinning;
			break;
		case Condition.Wounded:
			active = warrior.combatData.health < warrior.combatData.baseHealth;
			break;
		}
		
		return active;
	}

	/// <summary>
	/// Returns the child followed, depth first, by the trees of each required perk, so a shared
	/// ancestor appears once per path. Every required id must exist in the catalogue, and
	/// requirements must not form a cycle, or the recursion never ends.
	/// </summary>
	public static List <Perk> GetParentsTree (Perk child)
	{
		List <Perk> parentsTree = new List<Perk> ();

		parentsTree.Add (child);

		if (child.requiredPerks != null) {
			foreach (string perkId in child.requiredPerks) {
				parentsTree.AddRange (GetParentsTree (Get(perkId)));
			}
		}

		return parentsTree;
	}
}
