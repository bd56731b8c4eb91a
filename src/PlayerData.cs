/*
 * What the save keeps about the player apart from the character and the career: the epic points,
 * the state the game was left in, the last adventure step, settings and the default names that
 * character creation offers. A default name not yet set is drawn once from the generic names of
 * that religion and gender and then kept.
 */
using System;

[Serializable]
public class PlayerData {
	public enum State {
		Home,
		Adventure,
		Aging,
		Combat,
		CombatIntro,
		CombatOutro,
		Levelup,
		DeathScreen,
		Funeral,
		GameOver
	}

	public State playerState;
	public int epicPoints;

	public int lastAdventureId;
	public int lastScreen;
	public int lastChoice;

	public bool enableCombatInfo;
	public string userName;
	public Gender preferredGender = Gender.Male;

	public string defaultNameChristianMale;
	public string defaultNameChristianFemale;
	public string defaultNamePaganMale;
	public string defaultNamePaganFemale;
	public string defaultNameWorldlyMale;
	public string defaultNameWorldlyFemale;

	public string GetDefaultName(Religion religion, Gender gender) {
		string name = GetStoredName(religion, gender);
		if (string.IsNullOrEmpty(name)) {
			name = GenericOpponent.GetRandomName(religion, gender);
			SetDefaultName(name, religion, gender);
		}
		return name;
	}

	public void SetDefaultName(string name, Religion religion, Gender gender) {
		bool female = gender == Gender.Female;
		if (religion == Religion.Pagan) {
			if (female) defaultNamePaganFemale = name; else defaultNamePaganMale = name;
		} else if (religion == Religion.Worldly) {
			if (female) defaultNameWorldlyFemale = name; else defaultNameWorldlyMale = name;
		} else {
			if (female) defaultNameChristianFemale = name; else defaultNameChristianMale = name;
		}
	}

	string GetStoredName(Religion religion, Gender gender) {
		bool female = gender == Gender.Female;
		if (religion == Religion.Pagan)
			return female ? defaultNamePaganFemale : defaultNamePaganMale;
		if (religion == Religion.Worldly)
			return female ? defaultNameWorldlyFemale : defaultNameWorldlyMale;
		return female ? defaultNameChristianFemale : defaultNameChristianMale;
	}
}
