using System.Collections.Generic;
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
		for (int i = 1; i <= Graveyard.maxMemories; i++)
			graveyard.AddCharacter(Dead("Warrior" + i), Career(i * 10));
		graveyard.AddCharacter(Dead("Low"), Career(5));
		graveyard.AddCharacter(Dead("Best"), Career(10000));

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
		LifeTitle expected = factory.GetTitle(Adventure.Tag.MotivationChristian, Glory.GetGloryLevel(career.glory), character, career);
		Assert.Equal(expected.title, factory.GetTitle(career, character).title);
	}

	[Fact]
	public void J57_GenericOpponentsAreCachedPerAdventureAndNamedByGender() {
		EngineHost.Build(() => new GameObject("SaveManager").AddComponent<SaveManager>());
		Player.Load();
		CharacterData hero = new CharacterData();
		hero.name = "Hero";
		hero.level = 1;
		Player.SetNewCharacter(hero);
		GenericOpponent.ClearOpponents();

		CharacterData baseData = new CharacterData();
		baseData.name = "_medium_pagan_female";
		CharacterData first = GenericOpponent.GetOpponent(7, baseData);
		Assert.Same(first, GenericOpponent.GetOpponent(7, baseData));
		Assert.NotSame(first, GenericOpponent.GetOpponent(8, baseData));
		Assert.Equal(Gender.Female, first.gender);
		Assert.False(first.name.StartsWith("_"));
		GenericOpponent.RemoveOpponent(first);
		Assert.NotSame(first, GenericOpponent.GetOpponent(7, baseData));
	}
}
