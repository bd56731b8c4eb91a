using System.Linq;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class CharacterCreationTests : BootTest {
	/// <summary>A player with epic points, a best level and lifetime glory, saved before the boot.</summary>
	static void SavePlayer(int epicPoints, int maxLevel, int totalGlory = 0) {
		Scenes.BuildGame();
		Player.Load();
		Player.GetPlayerData().epicPoints = epicPoints;
		Player.Instance.totalStats.maxLevel = maxLevel;
		Player.Instance.totalStats.totalGlory = totalGlory;
		Player.Save(false);
		EngineHost.Reset();
		Scenes.RegisterAll();
	}

	static CharacterCreation Creation { get { return Object.FindObjectOfType<CharacterCreation>(); } }

	static void ToFinalPage(string firstPerk = "Warrior") {
		Tap("Eagle Clan");
		Tap("Pagan");
		Tap("Stable");
		Tap("Next");
		Tap(firstPerk);
		Tap("Next");
	}

	[Fact] // J14, J15, J16: a new character from the title screen: clan, religion, personality, first perk, gender; saved and at home.
	public void CreateCharacterFromTitleScreen() {
		Boot();
		ToFinalPage();
		Assert.Equal("Character Cost €0\nCurrent €0", Shown("Price"));
		Tap("Gender");
		Assert.Equal("Female", Label("Gender"));
		Tap("Start Game");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 100));
		CharacterData c = Player.GetCharacterData();
		Assert.Equal(new[] { "eagle_clan", "pagan", "stable", "warrior" }, c.perks);
		Assert.Equal(Clan.Eagle, c.clan);
		Assert.Equal(Religion.Pagan, c.religion);
		Assert.Equal(Personality.Stable, c.personality);
		Assert.Equal(Gender.Female, c.gender);
		Assert.Equal("BasicWarriorFemale", c.model);
		Assert.Equal(Player.GetPlayerData().defaultNamePaganFemale, c.name);
		Assert.True(c.isAlive);
		Assert.Equal(1, Player.Instance.totalStats.gamesStarted);
		Assert.Contains("\"perks\":[\"eagle_clan\",\"pagan\",\"stable\",\"warrior\"]", PlayerPrefs.GetString("GameStateLocal"));
		var started = Prime31.FlurryAnalytics.loggedEvents.Single(e => e.Key == "game_started").Value;
		Assert.Equal("warrior", started["startingperk"]);
		Assert.False(Logged("use_epic"));
	}

	[Fact] // J14, J16, J94: start levels cost epic points (20 for level 2, 30 more for 3); short of points the start button opens the store page (J93).
	public void StartLevelIsPaidInEpicPoints() {
		SavePlayer(25, 3);
		Boot();
		ToFinalPage();
		Assert.Equal("Level 2", Shown("Level"));
		Assert.Equal("Character Cost €20\nCurrent €25", Shown("Price"));
		Tap("+");
		Assert.Equal("Level 3", Shown("Level"));
		Assert.Null(GameObject.Find("LevelUp"));
		Assert.Equal("Get More €", Label("Start"));
		Tap("Get More €");
		Assert.Equal(new Vector3(170, 0, -10), Camera.main.transform.position);
		Assert.False(Player.GetCharacterData().isAlive);
		Assert.True(EngineHost.RunUntil(() => GameObject.Find("Epic Buttons").transform.childCount == 4, 10));
		Tap("epic_points_c_3\n$0.99");
		Assert.Equal("Failed:\nepic_points_c_3", Shown("TransactionStatus"));
		Tap("Back");
		Tap("Back");
		Tap("-");
		Tap("Start Game");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 100));
		Assert.Equal(2, Player.GetCharacterData().level);
		Assert.Equal(5, Player.GetPlayerData().epicPoints);
		Assert.Equal("20", Prime31.FlurryAnalytics.loggedEvents.Single(e => e.Key == "use_epic").Value["amount"]);
	}

	[Fact] // J15: a glory-locked first perk shows its lock and price; paying for it unlocks it for good.
	public void LockedFirstPerkIsBoughtWithTheCharacter() {
		SavePlayer(20, 1);
		Boot();
		ToFinalPage("¨ Aggressive Fighting Style");
		Assert.Equal("Character Cost €12\nCurrent €20", Shown("Price"));
		Tap("Back");
		Assert.Equal(UnlockManager.GetPerkLockText("fighting_style_aggressive", 0), Shown("LockText"));
		Tap("Next");
		Tap("Start Game");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 100));
		Assert.Equal(8, Player.GetPlayerData().epicPoints);
		Assert.False(UnlockManager.IsLockedPerk("fighting_style_aggressive", 0));
	}

	[Fact] // J17: the name keyboard: capital first letter, at most 20 letters, backspace; OK keeps the name as the default.
	public void NameIsTypedOnTheKeyboard() {
		Boot();
		ToFinalPage();
		Tap("Change Name");
		for (int i = 0; i < 30; i++) Tap("Backspace");
		foreach (char k in "HALFDANXXXXXXXXXXXXXXX") Tap(k.ToString());
		Assert.Equal("Halfdanxxxxxxxxxxxxx", Object.FindObjectOfType<NameChangeMenu>().nameObject.text);
		Tap("Backspace");
		Tap("OK");
		Assert.Equal("Halfdanxxxxxxxxxxxx", Creation.tempChar.name);
		Assert.Equal("Halfdanxxxxxxxxxxxx", Player.GetPlayerData().GetDefaultName(Religion.Pagan, Gender.Male));
		Tap("Change Name");
		Tap("A");
		Tap("Cancel");
		Assert.Equal("Halfdanxxxxxxxxxxxx", Creation.tempChar.name);
		Assert.Equal("Halfdanxxxxxxxxxxxx", Object.FindObjectOfType<NameChangeMenu>().nameObject.text);
	}

	[Fact] // J16: a random name; reusing equipment is offered only when the last character had more than the basic kit.
	public void RandomNameAndReuseEquipment() {
		SaveLivingCharacter();
		Boot("Home");
		Player.GetCharacterData().selectedEquipment.Add("helmet_iron");
		SceneManager.LoadScene("MainMenu");
		EngineHost.Run(1f);
		Tap("New Game");
		Tap("New Character");
		ToFinalPage();
		Assert.NotNull(GameObject.Find("Reuse Equipment"));
		Tap("Reuse Equipment");
		Assert.True(Creation.reuseEquipment);
		Tap("Random Name");
		Assert.Equal(Creation.tempChar.name, Shown("Name"));
		Tap("Start Game");
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Home", 100));
		Assert.Contains("helmet_iron", Player.GetCharacterData().selectedEquipment);
		Assert.Equal(2, Player.Instance.totalStats.gamesStarted);
	}

	[Fact] // S51, S52: a perk button shows one label for a perk, lock mark and price included, whether new or reused.
	public void PerkButtonLabelFollowsItsPerk() {
		Scenes.BuildGame();
		Player.Load();
		Perk.perks["loner"].epicCost = 10;
		try {
			GameObject prefab = AssetJson.BuildPrefab(JObject.Parse(@"{""name"":""B"",""components"":[{""type"":""MeshFilter""},{""type"":""MeshRenderer""},
				{""type"":""PerkButton"",""fields"":{""textObject"":{""$ref"":""L""}}}],""children"":[{""name"":""L"",""components"":[{""type"":""TextMesh""}]}]}"), "B");
			ObjectRecycler pool = new ObjectRecycler(prefab, 1);
			PerkButton button = pool.NextFree().GetComponent<PerkButton>();
			button.Init("loner");
			EngineHost.Step();
			Assert.Equal("¨ Loner €10", button.textObject.text);
			pool.FreeObject(button.gameObject);
			pool.NextFree();
			button.Init("stable");
			Assert.False(button.isLocked);
			Assert.Equal("Stable", button.textObject.text);
		} finally { Perk.perks = null; }
	}

	[Fact] // J29: perks set clan, religion and personality; a weak heart is a wound; one building per slot, higher tier wins.
	public void CharacterRecordFollowsPerks() {
		CharacterData c = new CharacterData();
		foreach (string id in new[] { "bear_clan", "worldly", "moody", "weak_hearted" }) c.AddPerk(id);
		Assert.Equal(Clan.Bear, c.clan);
		Assert.Equal(Religion.Worldly, c.religion);
		Assert.Equal(Personality.Moody, c.personality);
		Assert.Equal(1, c.wounds);
		c.AddHomeUpgrade(Perk.Get("home_main_1"));
		c.AddHomeUpgrade(Perk.Get("home_main_0"));
		c.AddHomeUpgrade(Perk.Get("home_gate_0"));
		Assert.Equal(new[] { "home_main_1", "home_gate_0" }, c.homeUpgrades.Select(p => p.id));
		c.SelectBasicEquipment();
		Assert.Contains("basicsword", c.selectedEquipment);
		Assert.Contains("basicshield", c.selectedEquipment);
	}

	[Fact] // J38: the catalogue's rules: eligible first perks by religion, effect texts with their conditions.
	public void PerkCatalogueRules() {
		CharacterData pagan = new CharacterData();
		pagan.perks = new System.Collections.Generic.List<string> { "elk_clan", "pagan", "stable" };
		pagan.AddPerk("pagan");
		var ids = Perk.GetPerkList(pagan).Select(p => p.id).ToList();
		Assert.Contains("defender_of_traditions", ids);
		Assert.DoesNotContain("student_of_dogma", ids);
		Assert.DoesNotContain("stable", ids);
		// With no lifetime glory the glory-locked perks have a price: once every free perk is taken, they still show.
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		while (Perk.GetPerkList(pagan).Any(p => !UnlockManager.IsLockedPerk(p, 0)))
			pagan.perks.AddRange(Perk.GetPerkList(pagan).Where(p => !UnlockManager.IsLockedPerk(p, 0)).Select(p => p.id));
		Assert.Contains("fighting_style_aggressive", Perk.GetPerkList(pagan).Select(p => p.id));
		Assert.Equal("+3 Defense VS Christian", Perk.GetEffectText("defender_of_traditions"));
		Assert.EndsWith(" when fighting for Survival", Perk.GetEffectText("for_survival"));
		Assert.EndsWith(" when fighting for worldliness", Perk.GetEffectText("for_worldly"));
	}

	[Fact] // J39: experience per level and cap, healing cost, glory levels and their names.
	public void ProgressAndCurrencyRules() {
		Assert.Equal(300, Experience.GetExpForNextLevel(1, 2));
		Assert.Equal(380, Experience.GetExpForNextLevel(1, 1));
		CareerData career = new CareerData();
		career.version = 2;
		career.experience = 300;
		CharacterData c = new CharacterData();
		c.level = 1;
		Assert.True(Experience.CanLevelUp(career, c));
		c.level = Experience.levelCap;
		career.experience = 1000000;
		Assert.False(Experience.CanLevelUp(career, c));
		Assert.Equal(15, Epic.GetHealingCost(c));
		Assert.Equal(10, Epic.GetEpicPointsForCareer(5000));
		Assert.Equal("Impressive", Glory.GetGloryDescription(5000));
		Assert.Equal("Godlike", Glory.GetGloryDescription(200000));
		Assert.Equal(0, Glory.GetWealthGlory(99));
		Assert.Equal(1000, Glory.GetWealthGlory(5000));
	}

	[Fact] // J110, J111: gendered wording and the word wrap of the creation texts.
	public void WordingAndWrap() {
		TokenReplacer.Options options = new TokenReplacer.Options();
		options.gender = Gender.Female;
		Assert.Equal("She is his daughter.", new TokenReplacer(options).Detokenize("[He] is his [son]."));
		Assert.Equal("He is his son.", new TokenReplacer().Detokenize("[He] is his [son]."));
		Assert.Equal("one two\nthree\nfour\nfive", CharacterCreation.FormatString("one two three\nfour five", 8));
	}
}
