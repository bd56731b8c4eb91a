/*
 * Tests for the end of a character's life, all driven through the game's own classes and a
 * simulated engine. The graveyard holds the best memories by glory, life titles come from glory
 * and tags, and generic opponents are cached per adventure. The shared Funeral helper registers
 * scenes and saves Sigrid and Olaf to the graveyard. It then loads the funeral scene, so each
 * funeral test starts from the same screen and checks its text, buttons, screenshot or clan board.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class FuneralTests : EngineTest {
	static CharacterData Dead(string name) {
		CharacterData data = new CharacterData();
		data.name = name;
		data.level = 2;
		return data;
	}

	static CareerData Career(int glory) {
		CareerData career = new CareerData();
		career.AddGlory(glory);
		return career;
	}

	[Fact]
	public void J74_TheGraveyardKeepsTheBestFiftySortedByGlory() {
		Graveyard graveyard = new Graveyard();
		// Fills the graveyard to its cap with glory 10, 20, 30 and so on, so Warrior1 at 10 is the
		// weakest entry.
		for (int i = 1; i <= Graveyard.maxMemories; i++)
			graveyard.AddCharacter(Dead("Warrior" + i), Career(i * 10));
		// Low at 5 glory is below every kept entry, so it should not get in. Best at 10000 then
		// pushes out Warrior1, the lowest at 10.
		graveyard.AddCharacter(Dead("Low"), Career(5));
		graveyard.AddCharacter(Dead("Best"), Career(10000));

		// Reads through a fresh Graveyard, so the entries must outlive the instance that added
		// them.
		List<CharacterMemory> sorted = new Graveyard().GetCharactersSorted();
		Assert.Equal(Graveyard.maxMemories, sorted.Count);
		Assert.Equal("Best", sorted[0].Name);
		Assert.DoesNotContain(sorted, m => m.Name == "Low" || m.Name == "Warrior1");
	}

	[Fact]
	public void J76_AMundaneLifeAndARelatedTagRaisesItsMotivation() {
		LifeTitleFactory factory = new LifeTitleFactory();
		Assert.Equal("the Mundane", factory.GetTitle(Career(0), Dead("Nobody")).title);

		CareerData career = Career(50000);
		career.tags.Add(Adventure.Tag.GoodChristian);
		CharacterData character = Dead("Olaf");
		// The GoodChristian tag should lead to the same title as asking directly for the
		// MotivationChristian tag at this career's glory level.
		LifeTitle expected = factory.GetTitle(Adventure.Tag.MotivationChristian, Glory.GetGloryLevel(career.glory), character, career);
		Assert.Equal(expected.title, factory.GetTitle(career, character).title);
	}

	[Fact]
	public void J57_GenericOpponentsAreCachedPerAdventureAndNamedByGender() {
		// Opponent generation needs a save manager, a loaded player and a current character, so
		// these are set up first.
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		CharacterData hero = new CharacterData();
		hero.name = "Hero";
		hero.level = 1;
		Player.SetNewCharacter(hero);
		// The opponent cache is static, so it is emptied to keep entries from earlier tests out.
		GenericOpponent.ClearOpponents();

		CharacterData baseData = new CharacterData();
		baseData.name = "_medium_pagan_female";
		CharacterData first = GenericOpponent.GetOpponent(7, baseData);
		// The same adventure number with the same base data must return the cached instance. A
		// different number must build a new one.
		Assert.Same(first, GenericOpponent.GetOpponent(7, baseData));
		Assert.NotSame(first, GenericOpponent.GetOpponent(8, baseData));
		Assert.Equal(Gender.Female, first.gender);
		// The underscore-led base name only picks the opponent's kind, so the generated opponent
		// gets a real name and a gender taken from it.
		Assert.False(first.name.StartsWith("_"));
		GenericOpponent.RemoveOpponent(first);
		// After removal the cache no longer holds this opponent, so the same key builds a new one.
		Assert.NotSame(first, GenericOpponent.GetOpponent(7, baseData));
	}
	/// <summary>The funeral of Olaf (Elk Clan, pagan), with Sigrid (Bear Clan) already in the graveyard.</summary>
	void Funeral() {
		// The funeral scene is registered under build index 3 and the main menu under 0, so New
		// Game can load the menu.
		EngineHost.RegisterScene("Funeral-1", 3, FuneralScene.Build);
		EngineHost.RegisterScene("MainMenu", 0, () => new GameObject("MainMenuMarker"));
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		CharacterData sigrid = Dead("Sigrid");
		sigrid.AddPerk("bear_clan");
		// Sigrid goes in with 300 glory, more than Olaf's 120, so she ranks above him on the
		// board.
		new Graveyard().AddCharacter(sigrid, Career(300));
		CharacterData olaf = Dead("Olaf");
		olaf.AddPerk("elk_clan");
		olaf.AddPerk("pagan");
		Player.SetNewCharacter(olaf);
		Player.GetCareerData().AddGlory(120);
		new Graveyard().AddCharacter(olaf, Player.GetCareerData());
		UnityEngine.SceneManagement.SceneManager.LoadScene("Funeral-1");
		// Two frames let the funeral scene start and fill in its texts.
		EngineHost.Step(2);
	}

	static string Text(string name) {
		return GameObject.Find(name).GetComponent<TextMesh>().text;
	}

	[Fact]
	public void J72_J2_TheFuneralTellsTheLifeAndLeadsToANewGameWithTheCharacterDead() {
		Funeral();
		Assert.Equal("Olaf the Mundane", Text("Name"));
		Assert.StartsWith("Level 2 Elk Clan Pagan\nhas joined the company of his ancestors.", Text("Stats"));
		GUI.QueuePress("Show Stats");
		EngineHost.Step(2);
		Assert.Contains(GUI.Record, e => e.text == "Olaf the Mundane");
		GUI.QueuePress("Back");
		EngineHost.Run(4);
		GUI.QueuePress("New Game");
		EngineHost.Step(8);
		// New Game must mark the run as over and return to the main menu.
		Assert.Equal(PlayerData.State.GameOver, Player.GetPlayerData().playerState);
		Assert.Equal("MainMenu", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		// Reloading from the save shows that the death was written, not only held in memory.
		Player.Load();
		Assert.False(Player.GetCharacterData().isAlive);
	}

	[Fact]
	public void J73_TheScreenshotIsSavedWithTheTitle() {
		Funeral();
		GUI.QueuePress("Take Screenshot");
		EngineHost.Run(1.5f);
		Assert.Contains(GUI.Record, e => e.text == "Screenshot saved!");
		// The file name joins the character's name and title without spaces, so exactly one
		// matching file is expected.
		Assert.Single(System.IO.Directory.GetFiles(System.IO.Path.Combine(dataPath, "SwordAndGlory"), "Olaf_theMundane_*"));
	}

	[Fact]
	public void J75_TheGraveyardBoardListsTheDeadByClan() {
		Funeral();
		GraveyardView board = Object.FindObjectOfType<GraveyardView>();
		// Takes the first word of each board line, split on space or comma, and expects the glory
		// order Sigrid then Olaf.
		Assert.Equal(new[] { "Sigrid", "Olaf" }, board.textObj.text.Split('\n').Select(l => l.Split(' ', ',')[0]));
		Tap(board.elkButton.gameObject);
		Assert.Equal("Best Elk Characters", board.titleObj.text);
		Assert.StartsWith("Olaf - 120 - ", board.textObj.text);
	}
}
