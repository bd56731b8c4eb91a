using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>A level-1 pagan Elk Clan woman with a hood at Home, the lasting Game object built as the boot builds it (no first-run adventure) whose home warrior carries her kit; no unlocks.</summary>
public abstract class SheetTest : EngineTest {
	protected SheetTest() {
		EngineHost.RegisterScene("Home", 1, HomeScene.Build);
		Scenes.BuildGame();
		EquipmentPersistentData.InitSyncV2(true);
		Player.Load();
		CharacterData ylva = new CharacterData { name = "Ylva", level = 1, gender = Gender.Female, model = "BasicWarriorFemale" };
		foreach (string perk in new[] { "elk_clan", "pagan", "loner" })
			ylva.AddPerk(perk);
		ylva.equipment.Add("hat_hood");
		Player.SetNewCharacter(ylva);
		AdventureFactory.Load();
		Player.GetCareerData().choices.Add(1);
		UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
		EngineHost.Step(2);
		Character.AutoSelectEquipment();
	}

	protected static CharacterData Character { get { return Player.GetCharacterData(); } }
	protected static Warrior HomeWarrior { get { return PlayerController.Instance.combatController; } }
	protected static CharacterMenu Sheet { get { return Object.FindObjectOfType<CharacterMenu>(); } }
	protected static CharacterMainViewController View { get { return Sheet.GetComponentInChildren<CharacterMainViewController>(); } }

	protected static void OpenSheet() {
		Object.FindObjectOfType<HomeGUI>().customizeButton.SendMessage("OnMouseUpAsButtonCustom");
		EngineHost.Step();
	}

	protected static string Text(string path) { return Sheet.transform.Find(path).GetComponent<Text>().text; }

	/// <summary>The titles of the panels in a list of the sheet (Main/Scroll/&lt;list&gt;).</summary>
	protected static string[] Titles(string list) {
		return Sheet.transform.Find("Main/Scroll/" + list).Cast<Transform>().Where(t => t.gameObject.activeSelf)
			.Select(t => t.GetComponentInChildren<Text>(true).text).ToArray();
	}

	/// <summary>Presses a panel's title of a list to open it and presses its button; answers the button's label.</summary>
	protected static string Choose(string list, string title) {
		Transform panel = Sheet.transform.Find("Main/Scroll/" + list).Cast<Transform>().First(t => t.gameObject.activeSelf && t.GetComponentInChildren<Text>(true).text == title);
		if (panel.GetComponent<CharacterMenuDetailsPanel>() != null && !panel.GetComponentsInChildren<Button>(true).Last().gameObject.activeSelf)
			panel.Find("Title").GetComponent<Button>().onClick.Invoke();
		Button button = panel.GetComponentsInChildren<Button>().Last();
		string label = button.GetComponentInChildren<Text>(true).text;
		button.onClick.Invoke();
		EngineHost.Step();
		return label;
	}
}

public class SheetTests : SheetTest {
	[Fact] // J18: the customize button opens the sheet over the hidden world; Escape closes it, shows the world and saves.
	public void SheetOpensAndClosesAtHome() {
		Player.GetPlayerData().epicPoints = 7;
		Player.GetCareerData().money = 12;
		OpenSheet();
		Assert.Equal("Ylva", Text("Name"));
		Assert.Equal("Level 1", Text("Level"));
		Assert.Equal(" Elk Clan Pagan", Text("Faction"));
		Assert.Equal("€ 7", Text("Epic"));
		Assert.Equal("$ 12", Text("Silver"));
		Assert.Equal("1/1", Text("Health/Text"));
		Assert.True(ScreenManager.IsWorldHidden);
		Assert.Equal(Gamestate.Uninteractive, Game.Instance.State);

		Input.PressKey(KeyCode.Escape);
		EngineHost.Step(2);
		Assert.Null(Sheet);
		Assert.False(ScreenManager.IsWorldHidden);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
		Assert.Equal("Ylva", SaveManager.Instance.LocalSave.characterData.name);
	}

	[Fact] // J19: sections list her equipment per slot, her buildings and her own perks; Back returns to the overview.
	public void SectionsListPerksEquipmentAndHome() {
		OpenSheet();
		Assert.NotEmpty(Titles("Overview"));
		View.ShowEquipment();
		Assert.Equal(CharacterMainViewController.Section.Equipment, View.CurrentSection);
		Assert.Equal(new[] { "Basic Sword", "Basic Shield", "Hood", "No Chest", "No Wrist", "Ordinary Outfit" }, Titles("Equipment"));
		View.ShowHomePerks();
		Assert.Equal(new[] { "Longhouse", "Fence", "Pen" }, Titles("Home"));
		View.ShowPerks();
		Assert.Equal(new[] { "Loner" }, Titles("Perks"));
		Assert.True(View.Back());
		Assert.Equal(CharacterMainViewController.Section.Overview, View.CurrentSection);
		Assert.False(View.Back());
	}

	[Fact] // J20: "Change" lists the slot's items; an owned one is equipped on the record, the pose and the live home warrior.
	public void EquipAnOwnedSword() {
		Character.equipment.Add("sword_fang");
		OpenSheet();
		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Assert.Equal("Equipped", Choose("ChangeEquipment", "Basic Sword"));
		Assert.Equal("Equip", Choose("ChangeEquipment", "Sword - the Fang"));
		Assert.Equal(CharacterMainViewController.Section.Equipment, View.CurrentSection);
		Assert.Contains("sword_fang", Character.selectedEquipment);
		Assert.DoesNotContain("basicsword", Character.selectedEquipment);
		Assert.Contains(Character.equipmentPerks, p => p.id == "eq_sword_fang");
		Assert.Equal("sword_fang", HomeWarrior.weapon.GetComponent<Equipment>().id);
		Assert.Equal(2, Object.FindObjectsOfType<Equipment>().Count(e => e.id == "sword_fang"));
		Assert.DoesNotContain(Object.FindObjectsOfType<Transform>(), t => t.name == "basicsword(Clone)");
	}

	[Fact] // S14: "None" takes the hood off the live home warrior too.
	public void NoneTakesTheHatOffTheHomeWarrior() {
		OpenSheet();
		View.ShowEquipmentStore(Equipment.Slot.Hat);
		Choose("ChangeEquipment", "None");
		Assert.DoesNotContain("hat_hood", Character.selectedEquipment);
		Assert.Null(HomeWarrior.GetEquipment(Equipment.Slot.Hat));
		Assert.DoesNotContain(Object.FindObjectsOfType<Equipment>(), e => e.id == "hat_hood");
	}

	[Fact] // S13: a permanently unlocked item reads "Equip", sorts first after the equipped one, and equips without paying.
	public void PermanentUnlockEquipsWithoutBuying() {
		EquipmentPersistentData.Unlock("sword_hawk");
		Player.GetPlayerData().epicPoints = 500;
		OpenSheet();
		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Assert.Equal(new[] { "Basic Sword", "Sword - the Hawk" }, Titles("ChangeEquipment").Skip(1).Take(2));
		Assert.Equal("Equip", Choose("ChangeEquipment", "Sword - the Hawk"));
		Assert.Contains("sword_hawk", Character.selectedEquipment);
		Assert.Equal(500, Player.GetPlayerData().epicPoints);
	}

	[Fact] // J22 (no purchase): the skin list offers her model's skins; a free one is put on and shown on the pose.
	public void PutOnAFreeSkin() {
		OpenSheet();
		View.ShowSkinStore();
		Assert.Equal(new[] { "Plain Outfit", "Ordinary Outfit", "Trader Outfit", "Dark Forest", "Bandit Outfit", "Unkept Outfit" }, Titles("ChangeSkin").Skip(1));
		Assert.Equal("Free", Choose("ChangeSkin", "Plain Outfit"));
		Assert.Equal("warrior_female_plain", Character.Texture);
		Assert.Equal("warrior_female_plain", Sheet.transform.Find("Preview/Warrior").GetComponentInChildren<Warrior>().mainRenderer.sharedMaterial.name);
		Assert.Equal(CharacterMainViewController.Section.Equipment, View.CurrentSection);
	}

	[Fact] // J23: the pose stands with weapon and shield on their stands; an opened item is previewed; a drag turns her.
	public void PreviewAndTurnThePose() {
		Character.equipment.Add("spear_war");
		OpenSheet();
		Transform preview = Sheet.transform.Find("Preview");
		Assert.NotNull(preview.Find("Warrior").GetComponentInChildren<Warrior>());
		Assert.Equal("basicsword", preview.Find("Weapon").GetComponentInChildren<Equipment>().id);
		Assert.Equal("basicshield", preview.Find("Shield").GetComponentInChildren<Equipment>().id);

		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Choose("ChangeEquipment", "Spear of War");
		Assert.Equal("spear_war", preview.Find("WeaponInverted").GetComponentInChildren<Equipment>().id);
		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Transform fang = Sheet.transform.Find("Main/Scroll/ChangeEquipment").Cast<Transform>().First(t => t.GetComponentInChildren<Text>(true).text == "Sword - the Fang");
		fang.GetComponent<CharacterMenuDetailsPanel>().ToggleContentMode();
		Equipment item = preview.Find("Item").GetComponentInChildren<Equipment>();
		Assert.Equal("sword_fang", item.id);
		Assert.Equal(preview.Find("Item").position, item.GetComponent<Renderer>().bounds.center);
	}

	[Fact] // J23: a mouse drag over the pose's rotator, seen through the sheet's camera, turns her until the release.
	public void MouseDragTurnsThePose() {
		OpenSheet();
		Transform preview = Sheet.transform.Find("Preview");
		Vector3 point = preview.GetComponentInChildren<Camera>().WorldToScreenPoint(preview.Find("Rotator").position);
		foreach (float dx in new[] { 0f, 60f }) {
			Input.SetMouse(point + new Vector3(dx, 0, 0), true);
			EngineHost.Step();
		}
		Input.SetMouse(point + new Vector3(60, 0, 0), false);
		EngineHost.Step();
		Input.SetMouse(point + new Vector3(120, 0, 0), false);
		EngineHost.Step();
		Assert.Equal(330f, preview.Find("Warrior").eulerAngles.y, 2);
	}

	[Fact] // J30: the stat sheet against an opponent is drawn once opened, and no more once it has slid out after Close.
	public void StatSheetSlidesInAndOut() {
		CharacterStatDisplay stats = new CharacterStatDisplay(Character, Character, CharacterStatDisplay.Orientation.Right, new Texture2D(1, 1));
		stats.Open();
		stats.Draw();
		Assert.Contains(GUI.Record, e => e.kind == "Label" && e.text.StartsWith("\nLevel 1"));
		stats.Close();
		EngineHost.Run(1);
		stats.Draw();
		GUI.ResetAll();
		stats.Draw();
		Assert.Empty(GUI.Record);
	}

	[Fact] // J30: the older info sheet lists name, level, perks and gear; tapping a line shows its details.
	public void OlderInfoSheetListsPerksAndGear() {
		CharacterInfoDisplay info = new CharacterInfoDisplay(HomeWarrior, new Rect(0, 0, 400, 600));
		GUI.QueuePress("perkButtonInvisible");
		info.DrawStatic();
		info.DrawStatic();
		string[] labels = GUI.Record.Where(e => e.kind == "Label").Select(e => e.text).ToArray();
		Assert.Contains("Ylva\nLevel 1\n\nElk Clan\nPagan\nLoner\n\nBasic Sword\nBasic Shield\nHood", labels);
		Assert.Contains(labels, l => l.StartsWith(Perk.Get("elk_clan").description));

		// A warrior not yet holding a weapon or shield lists its kit as items; the last one's button sits on its line.
		Warrior unarmed = CharacterFactory.Instance.GetPoseCharacter(Character).GetComponent<Warrior>();
		unarmed.Init();
		GUI.ResetAll();
		new CharacterInfoDisplay(unarmed, new Rect(0, 0, 400, 600)).DrawStatic();
		GUI.Entry list = GUI.Record.Single(e => e.kind == "Label" && e.style == "perkliststring");
		string[] lines = list.text.Split('\n');
		Assert.Equal("Hood", lines[8]);
		Assert.Equal(8f, (GUI.Record.Last(e => e.kind == "Button").rect.y - list.rect.y) / (list.rect.height / lines.Length), 3);
	}
}

public class CustomizationTests : SheetTest {
	/// <summary>The legacy screen, opened as the player reaching the customization spot opens it.</summary>
	static Customization Open() {
		Object.FindObjectOfType<AdventureList>().customizationEntry.SendMessage("OnPlayerActivate");
		EngineHost.Step();
		return Customization.Instace;
	}

	static void Press(string label) {
		Assert.Contains(label, GUI.ButtonLabels());
		GUI.QueuePress(label);
		EngineHost.Step(2);
	}

	[Fact] // J24: the spot opens the legacy screen, which hides the world camera, equips an owned item on her and the home warrior, closes back to play and opens again.
	public void EquipOwnedHairAndClose() {
		Character.equipment.Add("hat_simple");
		GameObject worldCamera = Camera.main.gameObject;
		Customization screen = Open();
		Assert.Equal(Gamestate.Uninteractive, Game.Instance.State);
		Assert.False(worldCamera.activeSelf);
		Press("hats");
		Assert.Contains("Hood - Equipped", GUI.ButtonLabels());
		Press("Old-Fashioned Hat - Owned");
		Press("Equip");
		Assert.Contains("hat_simple", Character.selectedEquipment);
		Assert.DoesNotContain("hat_hood", Character.selectedEquipment);
		Assert.Equal("hat_simple", HomeWarrior.GetEquipment(Equipment.Slot.Hat).id);
		Press("Back");
		Press("Exit");
		EngineHost.Run(0.2f);
		Assert.False(screen.isActive);
		Assert.True(worldCamera.activeSelf);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
		Assert.Contains(Debug.lines, l => l.EndsWith("end of timed event customizescreen")); // S20
		Assert.True(Open().isActive);
	}

	[Fact] // S21: pressing the previewed item again closes its preview.
	public void SecondPressClosesThePreview() {
		Customization screen = Open();
		Press("weapons");
		Press("Hunting Spear $10");
		Assert.NotNull(screen.tempObject);
		Press("Hunting Spear $10");
		Assert.Null(screen.currentPreviewEquipment);
		Assert.True(screen.tempObject == null);
	}

	[Fact] // S22: an owned item without a prefab does not hide the owned items after it.
	public void OwnedItemsAfterAMissingOneAreListed() {
		Character.equipment.Add("cloak_red");
		Character.equipment.Add("sword_va-castile");
		Customization screen = Open();
		Press("weapons");
		Assert.Contains(screen.availableWeapons, e => e.id == "sword_va-castile");
	}
}

