/*
 * Builds, once per instance, the list of cosmetic items a player can pick for one equipment slot.
 * The constructor passes the slot to GetEquipment, which dispatches to a builder for that slot.
 * Each builder returns a new list of EquipmentContainer entries, each pairing an item key with a
 * CostType and a number. The weapon and bracelet builders append extra entries only when
 * EquipmentPersistentData reports them unlocked, and the shield builder also reads the character's
 * clan and religion through Player. The list is stored at construction, so later unlocks or
 * character changes appear only in a newly constructed instance.
 */
using UnityEngine;

/// <summary>
/// Controls what pieces of equipment the player currently has to choose from to visually dress up their character
/// </summary>
public class EquipmentSelection
{
	/// <summary>
	/// the list of available equipment controlled by this EquipmentSelection instance
	/// </summary>
	public readonly System.Collections.Generic.List<EquipmentContainer> availableEquipment;


	/// <summary>
	/// Fills the readonly field a single time; the reference cannot be reassigned afterwards, but
	/// the list itself can still be changed by any code holding it.
	/// </summary>
	public EquipmentSelection(Equipment.Slot slot)
	{
		availableEquipment = GetEquipment(slot);
	}

	/// <summary>
	/// Returns the lists of equipment container objects for a given equipment slot
	/// </summary>
	/// <param name="slot">The Slot the player wants to select equipment for</param>
	/// <returns>
	/// A list of equipment containers representing all the pieces of equipment the player currently has for that slot
	/// </returns>
	private System.Collections.Generic.List<EquipmentContainer> GetEquipment(Equipment.Slot slot)
	{
		// Six slots have builders. Chest maps to necklaces and Wrist to bracelets, and Hat also
		// supplies hair styles and helmets.
		switch (slot)
		{
			case Equipment.Slot.Beard: return GetAvailableBeards();
			case Equipment.Slot.Chest: return GetAvailableNecklaces();
			case Equipment.Slot.Hat: return GetAvailableHats();
			case Equipment.Slot.ShieldHand: return GetAvailableShields();
			case Equipment.Slot.WeaponHand: return GetAvailableWeapons();
			case Equipment.Slot.Wrist: return GetAvailableBracelets();
		}

		// Any other slot gives an empty list rather than null, so callers can iterate the result
		// without a null check.
		return new System.Collections.Generic.List<EquipmentContainer>();
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableWeapons()
	{
		// Entries keep their insertion order: the free default first, then the priced weapons,
		// then any unlocked extras at the end.
		var weapons = new System.Collections.Generic.List<EquipmentContainer>();

		// The free default is always at index 0, whatever the player has unlocked.
		weapons.Add(new EquipmentContainer("basicsword", EquipmentContainer.CostType.None, 0));

		//these are available to everyone
		weapons.Add(new EquipmentContainer("spear_hunting", EquipmentContainer.CostType.Epic, 30));
		// Together with spear_hunting above, 13 Epic-priced weapons occupy indices 1 to 13 for
		// every player, and their amounts are not in sorted order.
		weapons.Add(new EquipmentContainer("sword_fang", EquipmentContainer.CostType.Epic, 150));
		weapons.Add(new EquipmentContainer("sword_hawk", EquipmentContainer.CostType.Epic, 270));
		weapons.Add(new EquipmentContainer("sword_saex", EquipmentContainer.CostType.Epic, 100));
		weapons.Add(new EquipmentContainer("sword_gold", EquipmentContainer.CostType.Epic, 500));
		weapons.Add(new EquipmentContainer("sword_spatha", EquipmentContainer.CostType.Epic, 180));
		weapons.Add(new EquipmentContainer("sword_falcata", EquipmentContainer.CostType.Epic, 120));
		weapons.Add(new EquipmentContainer("axe_crude", EquipmentContainer.CostType.Epic, 20));
		weapons.Add(new EquipmentContainer("axe_bearded", EquipmentContainer.CostType.Epic, 140));
		weapons.Add(new EquipmentContainer("axe_shaftcleaver", EquipmentContainer.CostType.Epic, 250));
		weapons.Add(new EquipmentContainer("spear_war", EquipmentContainer.CostType.Epic, 60));
		weapons.Add(new EquipmentContainer("spear_sunbeam", EquipmentContainer.CostType.Epic, 200));
		weapons.Add(new EquipmentContainer("spear_banner_red", EquipmentContainer.CostType.Epic, 125));

		//exclusive items for special players
		if (EquipmentPersistentData.IsUnlocked("mace_dark"))
			weapons.Add(new EquipmentContainer("mace_dark", EquipmentContainer.CostType.None, 0));

		// Each unlock check is independent and uses the same string as the container it adds, so
		// renaming an item means changing both strings together.
		if (EquipmentPersistentData.IsUnlocked("sword_va-castile"))
			weapons.Add(new EquipmentContainer("sword_va-castile", EquipmentContainer.CostType.None, 0));

		if (EquipmentPersistentData.IsUnlocked("sword_dt2070"))
			weapons.Add(new EquipmentContainer("sword_dt2070", EquipmentContainer.CostType.None, 0));

		if (EquipmentPersistentData.IsUnlocked("spear_adder"))
			weapons.Add(new EquipmentContainer("spear_adder", EquipmentContainer.CostType.None, 0));

		// The result holds 14 entries plus one for each unlocked exclusive, between 14 and 18, and
		// the exclusives carry CostType.None with 0.
		return weapons;
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableShields()
	{
		// The shield count is 1 basic, plus 0 or 2 clan shields, plus 0 or 1 faith shield, plus 50
		// fixed shields, giving 51 to 54 entries.
		var shields = new System.Collections.Generic.List<EquipmentContainer>();

		//basic shield
		shields.Add(new EquipmentContainer("basicshield", EquipmentContainer.CostType.None, 0));

		//shields based on clan:
		if(Player.GetCharacterData().clan == Clan.Bear)
		{
			// Clan is tested as an else-if chain, so at most one clan pair is added, each shield
			// costing 40 Silver; a clan other than Bear, Elk or Eagle adds none.
			shields.Add(new EquipmentContainer("shield_bear", EquipmentContainer.CostType.Silver, 40));
			shields.Add(new EquipmentContainer("shield_bear_color", EquipmentContainer.CostType.Silver, 40));
		}
		else if(Player.GetCharacterData().clan == Clan.Elk)
		{
			shields.Add(new EquipmentContainer("shield_elk", EquipmentContainer.CostType.Silver, 40));
			shields.Add(new EquipmentContainer("shield_elk_color", EquipmentContainer.CostType.Silver, 40));
		}
		else if(Player.GetCharacterData().clan == Clan.Eagle)
		{
			shields.Add(new EquipmentContainer("shield_eagle", EquipmentContainer.CostType.Silver, 40));
			shields.Add(new EquipmentContainer("shield_eagle_color", EquipmentContainer.CostType.Silver, 40));
		}

		//shields based on faith:
		if(Player.GetCharacterData().religion == Religion.Christian)
			shields.Add(new EquipmentContainer("basicShieldChristian", EquipmentContainer.CostType.None, 0));
		else if(Player.GetCharacterData().religion == Religion.Pagan)
			shields.Add(new EquipmentContainer("basicShieldPagan", EquipmentContainer.CostType.None, 0));

		//custom shields:
		shields.Add(new EquipmentContainer("shield_star_blue", EquipmentContainer.CostType.Epic, 75));
		// Before this group, religion adds at most one free shield, Christian or Pagan, and
		// nothing for any other value. From shield_star_blue above onward, every shield is added
		// for every player. For example, an Elk, Pagan character gets basicshield, shield_elk,
		// shield_elk_color and basicShieldPagan, then these 50, for 54 entries.
		shields.Add(new EquipmentContainer("shield_stripes", EquipmentContainer.CostType.Silver, 50));
		shields.Add(new EquipmentContainer("shield_black_arrows", EquipmentContainer.CostType.Silver, 50));
		shields.Add(new EquipmentContainer("shield_black_cross", EquipmentContainer.CostType.Epic, 90));
		shields.Add(new EquipmentContainer("shield_dragon", EquipmentContainer.CostType.Epic, 90));
		shields.Add(new EquipmentContainer("shield_star_yellow", EquipmentContainer.CostType.Epic, 75));
		shields.Add(new EquipmentContainer("shield_roman", EquipmentContainer.CostType.Epic, 120));
		shields.Add(new EquipmentContainer("shield_celtic_targe", EquipmentContainer.CostType.Epic, 150));
		shields.Add(new EquipmentContainer("shield_metal_decorated", EquipmentContainer.CostType.Epic, 180));
		shields.Add(new EquipmentContainer("shield_vortex", EquipmentContainer.CostType.Epic, 90));
		shields.Add(new EquipmentContainer("shield_dragon_red", EquipmentContainer.CostType.Epic, 75));

		// This second group mixes Silver and Epic prices, and each of the flag shields that follow
		// costs Epic 40.
		shields.Add(new EquipmentContainer("shield_red_yellow_swirl", EquipmentContainer.CostType.Silver, 100));
		shields.Add(new EquipmentContainer("shield_red_yellow", EquipmentContainer.CostType.Silver, 200));
		shields.Add(new EquipmentContainer("shield_white_red", EquipmentContainer.CostType.Silver, 60));
		shields.Add(new EquipmentContainer("shield_serpent_green", EquipmentContainer.CostType.Epic, 120));
		shields.Add(new EquipmentContainer("shield_runic", EquipmentContainer.CostType.Epic, 75));
		shields.Add(new EquipmentContainer("shield_holy_tree", EquipmentContainer.CostType.Epic, 75));
		shields.Add(new EquipmentContainer("shield_sun", EquipmentContainer.CostType.Silver, 50));
		shields.Add(new EquipmentContainer("shield_white_cross", EquipmentContainer.CostType.Silver, 50));
		shields.Add(new EquipmentContainer("shield_x", EquipmentContainer.CostType.Silver, 50));
		shields.Add(new EquipmentContainer("shield_flag_belgium", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_brazil", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_bulgaria", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_canada", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_china", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_czech", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_denmark", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_estonia", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_finland", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_france", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_germany", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_hungary", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_iceland", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_italy", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_jamaica", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_japan", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_mexico", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_netherlands", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_norway", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_poland", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_portugal", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_russia", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_slovakia", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_spain", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_sweden", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_switzerland", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_turkey", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_uk", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_ukraine", EquipmentContainer.CostType.Epic, 40));
		shields.Add(new EquipmentContainer("shield_flag_usa", EquipmentContainer.CostType.Epic, 40));

		// In this class, CostType.None appears only on default, faith-based and unlocked entries;
		// every other shield has a price.
		return shields;
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableHats()
	{
		// The Hat slot holds 19 unconditional entries: 4 hats, 12 hair styles in blond and dark,
		// and 3 Epic helmets. A new list is built on each call, so no two instances share it.
		return new System.Collections.Generic.List<EquipmentContainer>
		{
			new EquipmentContainer("hat_fur", EquipmentContainer.CostType.Silver, 70),
			new EquipmentContainer("hat_hood", EquipmentContainer.CostType.Silver, 40),
			new EquipmentContainer("hat_shaman", EquipmentContainer.CostType.Silver, 150),
			new EquipmentContainer("hat_simple", EquipmentContainer.CostType.Silver, 25),

			new EquipmentContainer("hair_long_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("hair_long_braided_blond", EquipmentContainer.CostType.Silver, 40),
			new EquipmentContainer("hair_medium_blond", EquipmentContainer.CostType.Silver, 10),
			new EquipmentContainer("hair_medium_braided_blond", EquipmentContainer.CostType.Silver, 30),
			new EquipmentContainer("hair_ponytail_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("hair_short_blond", EquipmentContainer.CostType.Silver, 10),
			new EquipmentContainer("hair_long_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("hair_long_braided_dark", EquipmentContainer.CostType.Silver, 40),
			new EquipmentContainer("hair_medium_dark", EquipmentContainer.CostType.Silver, 10),
			new EquipmentContainer("hair_medium_braided_dark", EquipmentContainer.CostType.Silver, 30),
			new EquipmentContainer("hair_ponytail_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("hair_short_dark", EquipmentContainer.CostType.Silver, 10),

			new EquipmentContainer("helmet_norman", EquipmentContainer.CostType.Epic, 100),
			new EquipmentContainer("helmet_eyeslits", EquipmentContainer.CostType.Epic, 150),
			new EquipmentContainer("helmet_roman", EquipmentContainer.CostType.Epic, 200)
		};
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableNecklaces()
	{
		// The Chest slot lists five necklaces, all Silver-priced, with no unlock or character
		// checks.
		return new System.Collections.Generic.List<EquipmentContainer>
		{
			new EquipmentContainer("necklace_dualaxe", EquipmentContainer.CostType.Silver, 150),
			new EquipmentContainer("necklace_knot", EquipmentContainer.CostType.Silver, 150),
			new EquipmentContainer("necklace_fangs", EquipmentContainer.CostType.Silver, 150),
			new EquipmentContainer("necklace_thor", EquipmentContainer.CostType.Silver, 300),
			new EquipmentContainer("necklace_horse", EquipmentContainer.CostType.Silver, 600),
		};
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableBeards()
	{
		// Thirteen beards, and the blond and dark groups mirror each other except for beard_red,
		// which appears once. The double-braided variants cost Epic 20, beard_red costs Epic 200,
		// and every other beard costs Silver 20.
		return new System.Collections.Generic.List<EquipmentContainer>
		{
			new EquipmentContainer("beard_big_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_braided_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_braided_mustache_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_double_braided_blond", EquipmentContainer.CostType.Epic, 20),
			new EquipmentContainer("beard_small_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_small_mustache_blond", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_red", EquipmentContainer.CostType.Epic, 200),

			new EquipmentContainer("beard_big_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_braided_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_braided_mustache_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_double_braided_dark", EquipmentContainer.CostType.Epic, 20),
			new EquipmentContainer("beard_small_dark", EquipmentContainer.CostType.Silver, 20),
			new EquipmentContainer("beard_small_mustache_dark", EquipmentContainer.CostType.Silver, 20)
		};
	}

	private System.Collections.Generic.List<EquipmentContainer> GetAvailableBracelets()
	{
		// Three bracelets are always present, and bracelet_light is appended only when unlocked.
		var bracelets = new System.Collections.Generic.List<EquipmentContainer>();

		bracelets.Add(new EquipmentContainer("bracelet_1", EquipmentContainer.CostType.Silver, 200));
		bracelets.Add(new EquipmentContainer("bracelet_2", EquipmentContainer.CostType.Silver, 200));
		bracelets.Add(new EquipmentContainer("bracelet_3", EquipmentContainer.CostType.Silver, 500));

		// Unlike the unlocked weapons, which are free, the unlocked bracelet keeps a Silver price
		// of 100.
		if(EquipmentPersistentData.IsUnlocked("bracelet_light"))
			bracelets.Add(new EquipmentContainer("bracelet_light", EquipmentContainer.CostType.Silver, 100));

		// Gives 3 entries, or 4 when bracelet_light is unlocked.
		return bracelets;
	}
}
