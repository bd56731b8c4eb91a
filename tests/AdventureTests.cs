using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The boot's lasting game object, a fresh player at level 1 with a new career, and the Home scene (with a stand-in arena) registered.</summary>
public abstract class HomeTest : EngineTest {
	protected HomeTest() {
		EngineHost.RegisterScene("Home", 1, HomeScene.Build);
		EngineHost.RegisterScene("Arena", 2, () => new GameObject("ArenaMarker"));
		EngineHost.Build(() => {
			GameObject game = new GameObject("Game");
			Object.DontDestroyOnLoad(game);
			game.AddComponent<Game>();
			game.AddComponent<SaveManager>();
			game.AddComponent<ScreenManager>();
			game.AddComponent<LoadingScreen>();
		});
		Player.Load();
		Player.SetNewCharacter(new CharacterData { name = "Ylva", level = 1, gender = Gender.Female });
		AdventureFactory.Load();
	}

	protected static CareerData Career { get { return Player.GetCareerData(); } }
	protected static CharacterData Character { get { return Player.GetCharacterData(); } }
	protected static AdventureManager Manager { get { return AdventureManager.Instance; } }

	protected static void LoadHome() {
		UnityEngine.SceneManagement.SceneManager.LoadScene("Home");
		EngineHost.Step(2);
	}

	/// <summary>The first-run adventure is behind the career, so the givers are picked by slot.</summary>
	protected static void PlayedTheFirstAdventure() {
		Career.choices.Add(4502);
		Career.adventures.Add(45);
	}

	protected static void Press(string label) {
		Assert.Contains(label, GUI.ButtonLabels());
		GUI.QueuePress(label);
		EngineHost.Step(2);
	}
}

public class AdventureTests : HomeTest {
	[Fact] // J31, J58, J59: a fresh career arrives home with only the first-run adventure, and it starts at once (again on the next visit, counted once).
	public void FreshCareerStartsTheFirstAdventure() {
		LoadHome();
		Assert.Equal(new[] { 45 }, AdventureFactory.availableAdventures.Select(e => e.id));
		AdventureSource source = Object.FindObjectOfType<AdventureSource>();
		Assert.Equal("The Bandit at the Ford", source.textObject.text);
		Assert.Equal(AdventureManager.State.Adventure, Manager.state);
		Assert.Equal(450, Manager.currentScreen.id);
		Assert.Equal("A bandit blocks the ford and demands a toll from her travellers.", Manager.currentScreen.text);
		Assert.Equal(Gamestate.Uninteractive, Game.Instance.State);
		Assert.Equal(PlayerData.State.Adventure, Player.GetPlayerData().playerState);
		LoadHome();
		Assert.Equal(new[] { 45 }, Career.adventures);
	}

	[Fact] // J62, J64: a paid choice leads to its next screen; the last one ends the adventure and loads the home anew.
	public void PayingTheTollEndsTheAdventureAtHome() {
		Career.money = 12;
		LoadHome();
		Press("Pay the toll ($5)");
		Assert.Equal(7, Career.money);
		Assert.Contains(Adventure.Tag.MotivationWealth, Career.tags);
		Assert.Contains(4502, Career.choices);
		Assert.Equal(452, Manager.currentScreen.id);
		Press("Go home");
		Assert.Equal(2, Career.experience);
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
		Assert.False(Manager.enabled);
		Assert.Equal(Gamestate.Play, Game.Instance.State);
		Assert.Equal(PlayerData.State.Home, Player.GetPlayerData().playerState);
		Assert.DoesNotContain(45, AdventureFactory.availableAdventures.Select(e => e.id));
		Press("Adventures");
		Assert.Contains(AdventureFactory.availableAdventures[0].adventureName, GUI.ButtonLabels());
	}

	[Fact] // J49, J59: a fight choice shows the preview; Fight loads the arena, and a won fight goes on at the next screen.
	public void AFightGoesOnAtItsNextScreenAfterComingHome() {
		LoadHome();
		Press("Fight the bandit");
		Assert.Contains("Fight", GUI.ButtonLabels());
		Press("Back");
		Assert.Null(Manager.LastChoice);
		Press("Fight the bandit");
		Press("Fight");
		Assert.Equal("Arena", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Equal(PlayerData.State.Combat, Player.GetPlayerData().playerState);
		Assert.Equal(9001, Manager.LastChoice.characterId);
		Assert.False(Manager.enabled);
		Assert.Contains(Adventure.Tag.CombatForest, Career.tags);

		LoadHome();
		Assert.Equal(451, Manager.currentScreen.id);
		Press("Spare him");
		Assert.Contains("You gained 10 Glory, 20 Silver Coins", GUI.Record.Select(e => e.text));
		Assert.Contains("SPARED_BANDIT", Career.memories);
		Press("Continue");
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
	}

	[Fact] // J60: assets, screens with gender tokens, choices found on any screen, entry points.
	public void AdventureDataLoads() {
		Assert.Equal("Take his sword", AdventureFactory.GetChoice(45, 450, 4512).text);
		Assert.Equal("The Old Fisherman", AdventureFactory.entryPoints[46].adventureName);
		Assert.Equal(450, AdventureFactory.GetScreen(450, -1).id);
		Assert.Equal("Bandit of the Ford", AdventureFactory.GetCharacter(9001).name);
		Assert.Equal(3, AdventureFactory.entryPoints.Count);
		// A '|' character line's grace beyond its level's buildings adds only the buildings its count leaves.
		System.Func<string, int> buildings = grace => AdventureFactory.GetCharacters(new TextAsset("9100|Thorkel|1|||BasicWarrior||" + grace + "|0"))[9100].homeUpgrades.Count;
		Assert.True(buildings("1.2") < buildings("100"));
	}

	[Fact] // J61: entry points and choices test memories, perks, money and repeatability.
	public void RequirementsFollowTheCareer() {
		AdventureEntryPoint thanks = AdventureFactory.entryPoints[47];
		AdventureChoice gift = AdventureFactory.GetChoice(47, 470, 4701), marry = AdventureFactory.GetChoice(47, 470, 4702);
		Assert.False(thanks.RequirementsMet());
		Career.memories.Add("SPARED_BANDIT");
		Assert.True(thanks.RequirementsMet() && gift.RequirementsMet());
		Assert.False(marry.RequirementsMet());
		Character.perks.Add("social");
		Assert.True(marry.RequirementsMet());
		// A copy keeps the gender and silver the choice asks for.
		marry.requirementMoney = Career.money + 1;
		Assert.False(marry.Clone().RequirementsMet());
		gift.genderSpecific = Gender.Male;
		Assert.False(gift.Clone().RequirementsMet());
		Career.adventures.Add(45);
		Assert.False(AdventureFactory.entryPoints[45].RequirementsMet());
		Career.money = 4;
		Assert.False(AdventureFactory.GetChoice(45, 450, 4502).CanAfford());
	}

	[Fact] // J58: once the first adventure is played the other givers are picked by slot.
	public void LaterVisitsPlaceGiversBySlot() {
		PlayedTheFirstAdventure();
		LoadHome();
		Assert.Equal(new[] { 46 }, AdventureFactory.availableAdventures.Select(e => e.id));
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
	}

	[Fact] // J63: a motivation tag names its cause.
	public void CauseComesFromTheMotivationTag() {
		Assert.Null(AutomaticPerkManager.GetCauseString(new[] { Adventure.Tag.CombatForest }));
		Assert.False(string.IsNullOrEmpty(AutomaticPerkManager.GetCauseString(new[] { Adventure.Tag.CombatForest, Adventure.Tag.MotivationGlory })));
	}

	[Fact] // J33, J59: a tap on a giver, routed by the HUD to the top-view camera, starts its adventure.
	public void TapOnAGiverStartsItsAdventure() {
		PlayedTheFirstAdventure();
		LoadHome();
		EngineHost.Run(0.2f);
		Tap(Object.FindObjectOfType<AdventureSource>().textObject.gameObject);
		Assert.Equal(AdventureManager.State.Adventure, Manager.state);
		Assert.Equal(46, Manager.currentEntryPointId);
		Assert.Equal("An old fisherman offers to sell you his catch.", Manager.currentScreen.text);
	}

	[Fact] // J33, J59: a giver whose prefab has no label is tapped on its own collider.
	public void TapOnAGiverWithoutALabelStartsItsAdventure() {
		PlayedTheFirstAdventure();
		GameObject giver = Resources.Load<GameObject>("EntryPoints/entrypoint_1");
		giver.GetComponent<AdventureSource>().textObject = null;
		giver.AddComponent<BoxCollider>();
		LoadHome();
		EngineHost.Run(0.2f);
		Tap(Object.FindObjectOfType<AdventureSource>().gameObject);
		Assert.Equal(46, Manager.currentEntryPointId);
	}

	[Fact] // J64, J33: the drop-down lists the givers; a pick walks the character there (with no run clip) and the adventure starts on arrival.
	public void AdventureListWalksToTheGiver() {
		PlayedTheFirstAdventure();
		EngineHost.RegisterScene("Home", 1, () => {
			HomeScene.Build();
			Object.FindObjectOfType<CharacterMover>().runAnimation = null;
		});
		LoadHome();
		Press("Adventures");
		Assert.Equal(new[] { "Adventures", "Customize Character", "The Old Fisherman" }, GUI.ButtonLabels());
		Press("The Old Fisherman");
		Assert.True(EngineHost.RunUntil(() => Manager.state == AdventureManager.State.Adventure, 300));
		Assert.Equal(46, Manager.currentEntryPointId);
		Vector3 walked = PlayerController.Instance.character.transform.position;
		Assert.True(CharacterMover.GetPlanarDistanceSqr(walked, AdventureFactory.entryPointSlots[1].position) < 9);
	}

	[Fact] // S1: a played adventure is picked at a quarter of its weight.
	public void PlayedAdventureIsPickedLessOften() {
		PlayedTheFirstAdventure();
		Career.adventures.Add(46);
		Career.memories.Add("SPARED_BANDIT");
		LoadHome();
		int fisherman = 0;
		for (int i = 0; i < 40; i++) {
			AdventureFactory.CreateEntryPoints();
			if (AdventureFactory.availableAdventures.Any(e => e.id == 46)) fisherman++;
		}
		Assert.InRange(fisherman, 3, 16);
	}

	[Fact] // J65: an adventure's fighter comes with its buildings and the perks of its equipment.
	public void AdventureCharacterHasItsBuildingsAndGearPerks() {
		CharacterData bandit = AdventureFactory.GetCharacter(9001);
		Assert.Equal(new[] { "home_main_0" }, bandit.homeUpgrades.Select(p => p.id));
		Assert.NotEmpty(bandit.equipmentPerks);
		Assert.Single(CharacterDataScriptableObject.Get(bandit).GetCharacter().homeUpgrades);
	}

	[Fact] // J67: the editor's ids count up per type; an equal generic opponent keeps its id.
	public void EditorIdsCountUpAndGenericsAreShared() {
		AdventureMetaDataScriptableObject meta = AdventureMetaDataScriptableObject.Instance();
		int first = meta.GetNextId(typeof(AdventureScreen));
		Assert.True(first > 10001);
		Assert.Equal(first + 1, AdventureMetaDataScriptableObject.Instance().GetNextId(typeof(AdventureScreen)));
		GenericCharactersScriptableObject generics = ScriptableObject.CreateInstance<GenericCharactersScriptableObject>();
		int id = generics.AddCharacter(new GenericOpponentData());
		Assert.Equal(id, generics.AddCharacter(new GenericOpponentData()));
		Assert.NotNull(generics.GetCharacterData(id));
	}

	[Fact] // S11: kills of clanless men block the Clanless cause, as own-clan kills block a clan's.
	public void ClanlessKillsBlockTheClanlessCause() {
		AdventureChoice choice = AdventureFactory.GetChoice(45, 450, 4501);
		choice.tags = new[] { Adventure.Tag.MotivationClanless };
		for (int i = 0; i < AutomaticPerkManager.minMotivationTags; i++)
			Career.tags.Add(Adventure.Tag.MotivationClanless);
		Assert.Single(new AutomaticPerkManager(choice).rewards);
		Career.defeatedClans[(int)Clan.Clanless] = AutomaticPerkManager.maxOwnClanKills + 1;
		Assert.Empty(new AutomaticPerkManager(choice).rewards);
	}
}
