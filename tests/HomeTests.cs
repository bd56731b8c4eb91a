using System.Linq;
using UnityEngine;
using Xunit;

public class HomeTests : HomeTest {
	[Fact] // J37: enough experience at home opens the level-up; picking a perk raises the level and ends it.
	public void LevelUpAtHome() {
		Career.experience = Experience.GetExpForNextLevel(1, Career.version);
		LoadHome();
		Assert.Equal(AdventureManager.State.Levelup, Manager.state);
		Assert.Contains("Level up!\nSelect perk for level 2", GUI.Record.Select(e => e.text));
		string perk = GUI.ButtonLabels().First(l => !l.StartsWith("¨"));
		Press(perk);
		Press("Select");
		Assert.Equal(2, Character.level);
		Assert.Equal(0, Career.experience);
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
	}

	[Fact] // J66: victories age the character when the home loads; Continue records the age.
	public void AgingScreenAddsAYear() {
		Career.choices.Add(1);
		Career.victories = 24;
		LoadHome();
		Assert.Equal(AdventureManager.State.Aging, Manager.state);
		Press("Continue");
		Assert.Equal(1, Character.aging);
		Assert.Contains(Aging.ageMemories[1], Career.memories);
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
	}

	[Fact] // J32, J34: a wounded character coming home lands in the sauna; healing all costs 5 per wound at level 1.
	public void SaunaHealsForEpicPoints() {
		Career.choices.Add(1);
		Character.wounds = 2;
		Player.GetPlayerData().epicPoints = 12;
		LoadHome();
		Press("Heal all wounds (10 Epic Points)");
		Assert.Equal(0, Character.wounds);
		Assert.Equal(2, Player.GetPlayerData().epicPoints);
		Press("Exit");
		EngineHost.Run(0.2f);
		Assert.Null(Object.FindObjectOfType<HealingScreen>());
		Assert.Equal(Gamestate.Play, Game.Instance.State);
	}

	[Fact] // J33, J34, J64: a tap on the sauna opens it; the adventures list's sauna entry walks there and opens it again.
	public void SaunaOpensFromTheWorldAndTheList() {
		PlayedTheFirstAdventure();
		Character.wounds = 1;
		LoadHome();
		Press("Exit");
		EngineHost.Run(0.2f);
		Tap(GameObject.Find("Sauna"));
		Press("Exit");
		EngineHost.Run(0.2f);
		Press("Adventures");
		Press("Sauna (Heal)");
		Assert.True(EngineHost.RunUntil(() => HealingScreen.Current != null && HealingScreen.Current.isActive, 300));
	}

	[Fact] // J37: a level-up at the end of an adventure goes on to the world, not back to the finished screen.
	public void LevelUpAfterAnAdventureGoesOn() {
		PlayedTheFirstAdventure();
		Career.money = 10;
		Career.experience = Experience.GetExpForNextLevel(1, Career.version) - 3;
		LoadHome();
		EngineHost.Run(0.2f);
		Tap(Object.FindObjectOfType<AdventureSource>().textObject.gameObject);
		Press("Buy the catch ($10)");
		Press(GUI.ButtonLabels().First(l => !l.StartsWith("¨")));
		Press("Select");
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
	}

	[Fact] // J35: the default buildings are added and placed in their slots.
	public void DefaultBuildingsStandAtHome() {
		Career.choices.Add(1);
		LoadHome();
		Assert.Contains(Character.homeUpgrades, b => b.id == "home_main_0");
		Assert.NotNull(HomeUpgrade.Instance.GetCurrentBuildingObject(HomeUpgrade.UpgradeSlot.Gate));
	}

	[Fact] // S40: with no perk left to pick, Select still raises the level.
	public void LevelUpWithNoPerkLeft() {
		Character.perks.AddRange(Perk.perks.Keys);
		Career.experience = Experience.GetExpForNextLevel(1, Career.version);
		LoadHome();
		Press("Select");
		Assert.Equal(2, Character.level);
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
	}

	[Fact] // J40, S36: a heart per health, empty ones for wounds; more health rebuilds the row where it stood (also with no heal button).
	public void HeartsFollowHealthAndWounds() {
		Career.choices.Add(1);
		LoadHome();
		EngineHost.Run(0.2f);
		Object.FindObjectOfType<HomeGUI>().healButton = null;
		HealthDisplay hearts = Object.FindObjectOfType<HealthDisplay>();
		Vector3 first = hearts.GetComponentsInChildren<MeshFilter>()[0].transform.position;
		Assert.Equal(1, hearts.heartCount);
		Character.perks.Add("bear_clan");
		Character.wounds = 1;
		EngineHost.Step(2);
		MeshFilter[] row = hearts.GetComponentsInChildren<MeshFilter>();
		Assert.Equal(new[] { "heart_full", "heart_empty" }, row.Select(f => f.sharedMesh.name));
		Assert.Equal(first, row[0].transform.position);
	}

	[Fact] // J40, S72, S3: the adventure screen's wealth panel shows the career and sees the mouse over it; Get More opens the store, not a sauna.
	public void WealthPanelOpensTheStore() {
		Career.money = 7;
		LoadHome();
		Assert.Equal(AdventureManager.State.Adventure, Manager.state);
		Assert.Contains("Level 1 (0/" + Experience.GetExpForNextLevel(1, Career.version) + ")\n$ 7 €0\nGlory: 0 Health 1/1", GUI.Record.Select(e => e.text));
		Input.SetMouse(new Vector3(Screen.width - 5, Screen.height - 5, 0), false);
		Assert.True(WealthDisplay.IsMouseOver());
		Press("Get More $/€");
		Assert.Null(Object.FindObjectOfType<HealingScreen>());
		Assert.Equal("adventure", Prime31.FlurryAnalytics.loggedEvents.Last(e => e.Key == "store_open").Value["origin"]);
	}

	[Fact] // J41: the last prop option whose condition holds is spawned; a memory removes an object; the banner shows the Lynx.
	public void PropsFollowTheCareer() {
		Career.choices.Add(1);
		Career.memories.Add("LYNX_BANNER");
		Career.money = 50;
		Material lynx = new Material { name = "lynx" };
		EngineHost.RegisterScene("Home", 1, () => {
			HomeScene.Build();
			ConditionalSpawn props = new GameObject("Dock").AddComponent<ConditionalSpawn>();
			props.conditionTypes = new[] { ConditionalSpawn.ConditionType.Memory, ConditionalSpawn.ConditionType.Money, ConditionalSpawn.ConditionType.Perk };
			props.conditionValues = new[] { "LYNX_BANNER", "40", "social" };
			props.spawnOptions = new[] { new GameObject("Raft"), new GameObject("Boat"), new GameObject("Ship") };
			props.defaultSpawn = new GameObject("Nothing");
			new GameObject("Ruin").AddComponent<SpawnIfMemory>().despawn = true;
			Object.FindObjectOfType<SpawnIfMemory>().memory = "LYNX_BANNER";
			BannerSwitcher banner = new GameObject("Banner").AddComponent<BannerSwitcher>();
			banner.gameObject.AddComponent<MeshRenderer>();
			banner.lynxMat = lynx;
		});
		LoadHome();
		EngineHost.Run(0.3f);
		Assert.Equal("Boat(Clone)", Object.FindObjectOfType<ConditionalSpawn>().objectInstance.name);
		Assert.Null(GameObject.Find("Ruin"));
		Assert.Same(lynx, GameObject.Find("Banner").GetComponent<Renderer>().sharedMaterial);
	}

	[Fact] // J42: first-game objects go once the career has moved past them.
	public void FirstGameObjectsLeaveLater() {
		Career.victories = 1;
		foreach (OnlyOnGameStart.StartType type in System.Enum.GetValues(typeof(OnlyOnGameStart.StartType)))
			new GameObject(type.ToString()).AddComponent<OnlyOnGameStart>().startType = type;
		EngineHost.Step(2);
		Assert.Equal(new[] { "FirstGame", "GameStart", "Level1", "Tier1" }, Object.FindObjectsOfType<OnlyOnGameStart>().Select(o => o.name).OrderBy(n => n));
	}

	[Fact] // S23: an item unlocked for good is still unlocked when the game starts again.
	public void UnlockedItemSurvivesARestart() {
		EquipmentPersistentData.Unlock("sword_bandit");
		Player.Save();
		EngineHost.Reset();
		typeof(EquipmentPersistentData).GetField("unlocked", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, null); // a new process
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		Assert.True(EquipmentPersistentData.IsUnlocked("sword_bandit"));
	}
}
