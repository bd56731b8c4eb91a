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

	[Fact] // J35: the default buildings are added and placed in their slots.
	public void DefaultBuildingsStandAtHome() {
		Career.choices.Add(1);
		LoadHome();
		Assert.Contains(Character.homeUpgrades, b => b.id == "home_main_0");
		Assert.NotNull(HomeUpgrade.Instance.GetCurrentBuildingObject(HomeUpgrade.UpgradeSlot.Gate));
	}
}
