using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Purchases on the character sheet, opened at Home as the HUD opens it.</summary>
public class PurchaseTests : SheetTest {
	static OverlayMessageManager.Message Toast { get { return OverlayMessageManager.Instance.messages.Last(); } }

	static void OpenSheet(int epic, int silver) {
		Player.GetPlayerData().epicPoints = epic;
		Player.GetCareerData().money = silver;
		OpenSheet();
	}

	/// <summary>The store screen, asserting it shows the given page (its camera jumped to that page's button).</summary>
	static StoreInstanceManager StoreOn(bool epicPage) {
		Assert.True(Store.Instance.isOpen);
		Assert.Null(Sheet);
		StoreInstanceManager screen = Object.FindObjectOfType<StoreInstanceManager>();
		MoveCameraFrontButton page = epicPage ? screen.toEpicMenuButton : screen.toSilverMenuButton;
		Assert.Equal(page.target.position + page.offset, page.moveObject.transform.position);
		return screen;
	}

	[Fact] // J21: an epic item and a silver item are paid, owned for good, equipped and announced; the purse texts follow.
	public void BuyEquipmentWithEpicAndSilver() {
		OpenSheet(100, 30);
		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Assert.Equal("Buy € 20", Choose("ChangeEquipment", "Crude Axe"));
		Assert.Equal(80, Player.GetPlayerData().epicPoints);
		Assert.Equal("€ 80", Text("Epic"));
		string axe = Character.selectedEquipment.Single(id => Equipment.GetSlot(id) == Equipment.Slot.WeaponHand);
		Assert.Contains(axe, Character.equipment);
		Assert.True(EquipmentPersistentData.IsUnlocked(axe));
		Assert.Equal("Crude Axe", Toast.title);
		View.ShowEquipmentStore(Equipment.Slot.Hat);
		Assert.Equal("Buy $25", Choose("ChangeEquipment", "Old-Fashioned Hat"));
		Assert.Equal(5, Player.GetCareerData().money);
		Assert.Equal("$ 5", Text("Silver"));
		Assert.Contains("hat_simple", Character.selectedEquipment);
		Assert.Equal(80, Player.GetPlayerData().epicPoints);
	}

	[Fact] // J21: short of epic points the epic page opens; short of silver the silver page, where epic points buy silver for the item.
	public void EquipmentShortfallLeadsToTheStore() {
		OpenSheet(30, 0);
		View.ShowEquipmentStore(Equipment.Slot.WeaponHand);
		Choose("ChangeEquipment", "Spear of War");
		Assert.Equal("Not enough € Epic Points", Toast.title);
		Assert.Equal("You need €30 more", Toast.message);
		StoreOn(true).Close();
		Assert.NotNull(Sheet);
		View.ShowEquipmentStore(Equipment.Slot.Hat);
		Choose("ChangeEquipment", "Old-Fashioned Hat");
		Assert.Equal("You need $25 more", Toast.message);
		StoreInstanceManager screen = StoreOn(false);
		screen.epicToSilverButton.SendMessage("OnMouseUpAsButtonCustom");
		screen.Close();
		Assert.Equal("$ 500", Text("Silver"));
		Assert.Equal("€ 5", Text("Epic"));
		View.ShowEquipmentStore(Equipment.Slot.Hat);
		Assert.Equal("Buy $25", Choose("ChangeEquipment", "Old-Fashioned Hat"));
		Assert.Equal(475, Player.GetCareerData().money);
	}

	[Fact] // J22: a silver skin is paid, kept and worn; an epic one out of reach opens the epic page; closing puts the skin on the home warrior and saves.
	public void BuyASkin() {
		OpenSheet(10, 60);
		View.ShowSkinStore();
		Assert.Equal("Buy $50", Choose("ChangeSkin", "Trader Outfit"));
		Assert.Equal(10, Player.GetCareerData().money);
		Assert.Equal("$ 10", Text("Silver"));
		Assert.Equal("warrior_female_trader", Character.Texture);
		Assert.Contains("warrior_female_trader", Character.availableSkins);
		Assert.True(EquipmentPersistentData.IsUnlocked("warrior_female_trader"));
		Assert.Equal("Trader Outfit", Toast.title);
		View.ShowSkinStore();
		Assert.Equal("Buy € 50", Choose("ChangeSkin", "Dark Forest"));
		Assert.Equal("You need €40 more", Toast.message);
		StoreOn(true).Close();
		Sheet.Close();
		Assert.Equal("warrior_female_trader", PlayerController.Instance.combatController.mainRenderer.sharedMaterial.name);
		Assert.Equal("warrior_female_trader", SaveManager.Instance.LocalSave.characterData.Texture);
		Assert.Contains("warrior_female_trader", SaveManager.Instance.LocalSave.persistentEquipment.equipment);
	}

	[Fact] // J36, J35: the longhouse is upgraded for silver and stands at home; that opens new buildings, one built for silver that stands, one out of reach.
	public void UpgradeAndBuildForSilver() {
		OpenSheet(0, 300);
		View.ShowHomePerks();
		Assert.Equal("Upgrade", Choose("Home", "Longhouse"));
		Assert.Equal("Upgrade $150", Choose("UpgradeBuilding", "Large Longhouse"));
		Assert.Equal(150, Player.GetCareerData().money);
		Assert.Equal("$ 150", Text("Silver"));
		Assert.Equal(new[] { "home_gate_0", "home_animals_0", "home_main_1" }, Character.homeUpgrades.Select(b => b.id));
		Assert.Equal("home_main_1(Clone)", HomeUpgrade.Instance.GetCurrentBuildingObject(HomeUpgrade.UpgradeSlot.MainBuilding).name);
		Assert.Equal("Building Upgraded", Toast.title);
		Assert.Equal(CharacterMainViewController.Section.Home, View.CurrentSection);
		AddBuilding();
		Assert.Equal("Buy $80", Choose("NewBuilding", "Food Storage"));
		Assert.Equal(70, Player.GetCareerData().money);
		Assert.Contains(Character.homeUpgrades, b => b.id == "home_food_storage_1");
		Assert.Equal("home_food_storage_1(Clone)", HomeUpgrade.Instance.GetCurrentBuildingObject(HomeUpgrade.UpgradeSlot.FoodStorage).name);
		Assert.Equal("New Building", Toast.title);
		AddBuilding();
		Assert.Equal("Buy $140", Choose("NewBuilding", "Workshop"));
		Assert.Equal("You need $70 more", Toast.message);
		StoreOn(false);
		Assert.Equal(70, Player.GetCareerData().money);
	}

	static void AddBuilding() { Sheet.transform.Find("Main/Scroll/Home").Cast<Transform>().Last().GetComponentInChildren<Button>(true).onClick.Invoke(); }
}
