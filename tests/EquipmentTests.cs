/*
 * Checks the equipment catalogue, item order, skins, permanent unlocks and the CharacterFactory
 * against the game's own data. PlayerTest.NewCharacter sets up the state they share: a
 * SaveManager, the permanent-unlock store started with InitSyncV2(true), a loaded player, and a
 * new character with the given perks set as current. EquipmentSelection lists a slot's items for
 * that current character, so Ids and the selection checks only make sense after NewCharacter.
 * Factory builds a CharacterFactory from the base prefab with two fresh animation clips that tests
 * then compare by reference.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>A loaded player whose character is the given one; no permanent unlocks.</summary>
public abstract class PlayerTest : EngineTest {
	/// <summary>
	/// Order matters: the SaveManager and unlock store exist before Player.Load. Perks go through
	/// AddPerk, so clan and religion are set before the character becomes current.
	/// </summary>
	protected static CharacterData NewCharacter(Gender gender, string model, params string[] perks) {
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		EquipmentPersistentData.InitSyncV2(true);
		Player.Load();
		CharacterData c = new CharacterData { name = "Arvid", level = 1, gender = gender, model = model };
		foreach (string perk in perks)
			c.AddPerk(perk);
		Player.SetNewCharacter(c);
		return c;
	}
}

public class EquipmentTests : PlayerTest {
	/// <summary>
	/// The ids a selection for that slot offers the current character.
	/// </summary>
	static string[] Ids(Equipment.Slot slot) { return new EquipmentSelection(slot).availableEquipment.Select(e => e.id).ToArray(); }

	[Fact] // J25: every catalogue item has its perk, slot, price and prefab; lists follow clan and faith; exclusives need an unlock.
	public void CatalogueFollowsClanFaithAndUnlocks() {
		NewCharacter(Gender.Male, "", "bear_clan", "pagan");
		Assert.Equal("eq_sword_hawk", Equipment.GetEquipmentPerk("sword_hawk").id);
		Assert.Equal(Equipment.Slot.Hat, Equipment.GetSlot("helmet_roman"));
		Assert.Equal(Equipment.Slot.ShieldHand, Equipment.GetSlot("basicShieldPagan"));
		// An item with no slot; GetEquipment returns null for it in FactoryBuildsWarriors.
		Assert.Equal(Equipment.Slot.Undefined, Equipment.GetSlot("cloak_red"));
		Assert.Equal(120, Equipment.GetDefaultEpicPrice("sword_hawk"));
		Assert.Equal(54, Equipment.GetDefaultEpicPrice("sword_falcata"));
		Assert.Equal(0, Equipment.GetDefaultEpicPrice("basicsword"));
		// Each slot's list holds only items of that slot.
		foreach (Equipment.Slot slot in new[] { Equipment.Slot.WeaponHand, Equipment.Slot.ShieldHand, Equipment.Slot.Hat, Equipment.Slot.Beard, Equipment.Slot.Chest, Equipment.Slot.Wrist })
			Assert.All(new EquipmentSelection(slot).availableEquipment, e => Assert.Equal(slot, e.equipment.slot));
		// A bear-clan pagan is offered the bear and pagan shields but not the elk shield;
		// mace_dark appears only after Unlock.
		Assert.Contains("shield_bear", Ids(Equipment.Slot.ShieldHand));
		Assert.Contains("basicShieldPagan", Ids(Equipment.Slot.ShieldHand));
		Assert.DoesNotContain("shield_elk", Ids(Equipment.Slot.ShieldHand));
		Assert.DoesNotContain("mace_dark", Ids(Equipment.Slot.WeaponHand));
		EquipmentPersistentData.Unlock("mace_dark");
		Assert.Contains("mace_dark", Ids(Equipment.Slot.WeaponHand));
		Assert.Empty(new EquipmentSelection(Equipment.Slot.Boots).availableEquipment);
	}

	[Fact] // J25: owned items sort before unowned, the selected one first.
	public void OwnedItemsSortFirst() {
		CharacterData c = NewCharacter(Gender.Male, "");
		c.selectedEquipment.Add("basicsword");
		c.equipment.Add("sword_gold");
		EquipmentPersistentData.Unlock("axe_crude");
		// Sorted by OrderNum, highest first: the selected basicsword, then the unlocked axe_crude,
		// then the owned sword_gold.
		string[] order = new EquipmentSelection(Equipment.Slot.WeaponHand).availableEquipment.OrderByDescending(e => e.OrderNum()).Select(e => e.id).ToArray();
		Assert.Equal(new[] { "basicsword", "axe_crude", "sword_gold" }, order.Take(3));
		Assert.Equal("Plain Outfit", new SkinContainer("warrior_plain", 0, 0).data.name);
		Assert.Equal("warrior_plain", new SkinContainer("warrior_plain", 0, 0).material.name);
	}

	[Fact] // J26: skins follow model and perk requirements; Unallowed ones never show; costs are checked against points and silver.
	public void SkinCatalogue() {
		NewCharacter(Gender.Male, "", "elk_clan", "pagan");
		// An elk pagan male gets the pagan and elk skins, not the crusader, female or MonsterMan
		// ones.
		string[] ids = CharacterSkinManager.GetAvailableSkinIds(Player.GetCharacterData()).ToArray();
		Assert.Contains("warrior_pagan_warpaint", ids);
		Assert.Contains("warrior_elk_fanatic", ids);
		Assert.DoesNotContain("warrior_crusader", ids);
		Assert.DoesNotContain("warrior_female_plain", ids);
		Assert.DoesNotContain("MonsterMan", ids);
		Assert.Equal("Camo Outfit", CharacterSkinManager.GetSkinDataAsPerk("warrior_camo").name);
		Assert.Equal("warrior_plain", CharacterSkinManager.GetMaterial(Player.GetCharacterData()).name);
		CharacterSkin camo = CharacterSkinManager.GetSkin("warrior_camo");
		// Camo cannot be bought with the starting points; with 25 epic points it can.
		Assert.False(camo.IsAvailableToPurchase());
		Player.GetPlayerData().epicPoints = 25;
		Assert.True(camo.IsAvailableToPurchase());
		Assert.True(CharacterSkinManager.GetSkin("warrior_pagan_warpaint").IsAvailableFree());
		Assert.Equal(new[] { "warrior_pagan_warpaint", "warrior_elk_fanatic" }, CharacterSkinManager.GetFreeSkins());
	}

	[Fact] // S15: a character with the "BasicWarrior" model is offered the base skins.
	public void BasicWarriorModelGetsTheBaseSkins() {
		CharacterData c = NewCharacter(Gender.Male, "BasicWarrior");
		Assert.Contains("warrior_plain", CharacterSkinManager.GetAvailableSkinIds(c));
	}

	[Fact] // S16: a creature of the Darkness without a chosen skin wears the MonsterMan material.
	public void DarknessWithoutSkinIsAMonster() {
		CharacterData c = NewCharacter(Gender.Male, "MonsterMan", "darkness_clan");
		Assert.Equal("MonsterMan", CharacterSkinManager.GetMaterial(c).name);
		c.Texture = "warrior_loner";
		Assert.Equal("warrior_loner", CharacterSkinManager.GetMaterial(c).name);
	}

	[Fact] // J27, S23: a permanent unlock is saved with the game and still there after a restart.
	public void UnlocksOutliveARestart() {
		NewCharacter(Gender.Male, "");
		EquipmentPersistentData.Unlock("sword_gold");
		// Unlocking twice stores the id once.
		EquipmentPersistentData.Unlock("sword_gold");
		Assert.Single(EquipmentPersistentData.GetUnlocks(), "sword_gold");
		Player.Save();
		Assert.Contains("sword_gold", SaveManager.Instance.LocalSave.persistentEquipment.equipment);

		// Resetting the engine and nulling the private static unlocked set means IsUnlocked below
		// can only see sword_gold through the saved game that Player.Load reads.
		EngineHost.Reset();
		typeof(EquipmentPersistentData).GetField("unlocked", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		Assert.True(EquipmentPersistentData.IsUnlocked("sword_gold"));
	}

	static CharacterFactory Factory() {
		CharacterFactory factory = null;
		EngineHost.Build(() => {
			factory = new GameObject("CharacterFactory").AddComponent<CharacterFactory>();
			factory.baseCharacterPrefab = Resources.Load<GameObject>("CharacterModels/BasicWarrior");
			factory.spearGuard = new AnimationClip();
			factory.altPower = new AnimationClip();
		});
		return factory;
	}

	[Fact] // J28: home, pose and combat warriors get their model, perk equipment, skin, and animations by style and weapon.
	public void FactoryBuildsWarriors() {
		CharacterData c = NewCharacter(Gender.Male, "", "bear_clan", "pagan");
		c.Texture = "warrior_bandit";
		CharacterFactory factory = Factory();
		Warrior home = factory.GetHomeCharacter(c).GetComponent<Warrior>();
		// Building the home warrior adds the bear clan's coloured shield to the character's
		// equipment.
		Assert.Contains("shield_bear_color", c.equipment);
		Assert.Equal("warrior_bandit", home.mainRenderer.sharedMaterial.name);
		Assert.True(home.GetComponent<CharacterController>().enabled);

		// The aggressive fighting style gives the pose warrior the factory's altPower clip; pose
		// warriors have their Warrior and CharacterController turned off.
		Warrior pose = factory.GetPoseCharacter(new CharacterData { name = "Eira", gender = Gender.Female, model = "BasicWarriorFemale", perks = { "fighting_style_aggressive" } }).GetComponent<Warrior>();
		Assert.StartsWith("BasicWarriorFemale", pose.name);
		Assert.False(pose.enabled);
		Assert.False(pose.GetComponent<CharacterController>().enabled);
		Assert.Same(factory.altPower, pose.attackPower);

		CharacterData spearman = new CharacterData { name = "Ulf" };
		spearman.selectedEquipment.Add("spear_war");
		// A spear in the selected equipment gives the combat warrior the spearGuard clip.
		Assert.Same(factory.spearGuard, factory.GetCombatCharacter(spearman).GetComponent<Warrior>().guard);
		// A generic random name is replaced with another name for the combat character.
		CharacterData generic = factory.GetCombatCharacter(new CharacterData { name = "_generic_random_hard_old" }).GetComponent<Warrior>().characterData;
		Assert.NotEqual("_generic_random_hard_old", generic.name);
		// sword_fang is scaled to 0.9 while basicshield keeps a scale of 1, both to three
		// decimals.
		Assert.Equal(0.9f, CharacterFactory.GetEquipment("sword_fang", true, true).transform.localScale.x, 3);
		Assert.Equal(1f, CharacterFactory.GetEquipment("basicshield", true, true).transform.localScale.x, 3);
		Assert.Null(CharacterFactory.GetEquipment("cloak_red", true, false));
	}
}
