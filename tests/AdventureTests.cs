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

	protected static void Press(string label) {
		Assert.Contains(label, GUI.ButtonLabels());
		GUI.QueuePress(label);
		EngineHost.Step(2);
	}
}

public class AdventureTests : HomeTest {
	[Fact] // J31, J58, J59: a fresh career arrives home with only the first-run adventure, and it starts at once.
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
	}

	[Fact] // J62, J64: a paid choice leads to its next screen; the last one ends the adventure and shows the world.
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
		Career.adventures.Add(45);
		Assert.False(AdventureFactory.entryPoints[45].RequirementsMet());
		Career.money = 4;
		Assert.False(AdventureFactory.GetChoice(45, 450, 4502).CanAfford());
	}

	[Fact] // J58: once the first adventure is played the other givers are picked by slot.
	public void LaterVisitsPlaceGiversBySlot() {
		Career.choices.Add(4502);
		Career.adventures.Add(45);
		LoadHome();
		Assert.Equal(new[] { 46 }, AdventureFactory.availableAdventures.Select(e => e.id));
		Assert.Equal(AdventureManager.State.Normal, Manager.state);
	}

	[Fact] // J63: a motivation tag names its cause.
	public void CauseComesFromTheMotivationTag() {
		Assert.Null(AutomaticPerkManager.GetCauseString(new[] { Adventure.Tag.CombatForest }));
		Assert.False(string.IsNullOrEmpty(AutomaticPerkManager.GetCauseString(new[] { Adventure.Tag.CombatForest, Adventure.Tag.MotivationGlory })));
	}
}
