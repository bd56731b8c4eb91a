/*
 * Checks the save manager's prefixed record store and legacy loaders, the five-slot save cycler,
 * version stamping and the compatibility block, and one perk condition. Most facts call NewPlayer,
 * write raw strings through SaveManager.SetString, then read them back through typed getters keyed
 * by a Datastore and a name. StoredSave must run before NewPlayer so that the load sees another
 * build's version info, and StoredVersion reads back what Save wrote. The restart facts call Save,
 * then EngineHost.Reset, then NewPlayer again, so that the values come only from stored prefs.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RecordTests : ServerTest {
	static SaveManager Saves { get { return SaveManager.Instance; } }

	// A local save as a build of another version left it.
	static void StoredSave(string versionCode, string firstVersion, string minVersion) {
		// Only versionInfo is filled in, and every other field of the state keeps its default.
		GameSaveState state = new GameSaveState();
		state.versionInfo = new VersionInfo { versionCode = versionCode, firstVersionCode = firstVersion, minCompatibleVersion = minVersion };
		PlayerPrefsElite.SetString("GameStateLocal", JsonUtility.ToJson(state));
	}

	/// <summary>
	/// Parses the stored local string instead of reading LocalSave, so it checks what was actually
	/// written.
	/// </summary>
	static VersionInfo StoredVersion() { return JsonUtility.FromJson<GameSaveState>(PlayerPrefsElite.GetString("GameStateLocal")).versionInfo; }

	[Fact]
	public void J82_DatastoreReadsPrefixedRecordsUntilRemoved() {
		NewPlayer();
		// Raw keys take the form prefix-dash-name, and the getters below find them as CareerData
		// "Career", General "General", Stats "Stats" and Gamestate "State".
		SaveManager.SetString("Career-victories", "7");
		SaveManager.SetString("General-intro", "True");
		SaveManager.SetString("Stats-speed", "1.5");
		SaveManager.SetString("State-spawn", "1|2|-3");
		Assert.True(Saves.HasKey(Datastore.CareerData, "victories"));
		Assert.Equal(7, Saves.GetInt(Datastore.CareerData, "victories"));
		Assert.True(Saves.GetBool(Datastore.General, "intro"));
		Assert.Equal(1.5f, Saves.GetFloat(Datastore.Stats, "speed"));
		// A Vector3 is stored as its components joined by pipes, so "1|2|-3" reads back as (1, 2,
		// -3).
		Assert.Equal(new Vector3(1, 2, -3), Saves.GetVector3(Datastore.Gamestate, "spawn"));
		Saves.RemoveKey(Datastore.CareerData, "victories");
		// Once the key is removed, the int getter falls back to 0.
		Assert.Equal(0, Saves.GetInt(Datastore.CareerData, "victories"));
		Saves.Save(false);
		// After a v2 save, ClearOldSave drops the prefixed records, so intro reads null while only
		// the v2 save remains.
		Saves.ClearOldSave();
		Assert.Null(Saves.GetString(Datastore.General, "intro"));
		Assert.True(Saves.HasSyncV2Save());
		Assert.False(Saves.HasSyncV1Save());
	}

	[Fact]
	public void J82_UnreadableRecordsGiveDefaults() {
		NewPlayer();
		SaveManager.SetString("State-spawn", "1|2");
		SaveManager.SetString("General-intro", "yes");
		SaveManager.SetString("Career", "{not json");
		// Two components give Vector3.zero, "yes" is not read as true, and broken JSON yields
		// null, so LoadSyncV1 falls back to zero glory.
		Assert.Equal(Vector3.zero, Saves.GetVector3(Datastore.Gamestate, "spawn"));
		Assert.False(Saves.GetBool(Datastore.General, "intro"));
		Assert.Null(Saves.GetSerializable<CareerData>("Career"));
		Assert.Equal(0, CareerData.LoadSyncV1().glory);
	}

	[Fact]
	public void J84_CareerRecordSurvivesARestart() {
		NewPlayer();
		CareerData career = Player.GetCareerData();
		career.AddGlory(150);
		// The hunt and the tag are each added twice, and both duplicates are kept and counted as
		// 2.
		career.AddHunt("wolf");
		career.AddHunt("wolf");
		career.SetRegionPosition(RegionId.Home, new Vector3(1, 2, 3));
		career.tags.Add(Adventure.Tag.MotivationPagan);
		career.tags.Add(Adventure.Tag.MotivationPagan);
		Saves.Save(false);
		EngineHost.Reset();
		NewPlayer();
		career = Player.GetCareerData();
		Assert.Equal(150, career.glory);
		Assert.Equal(2, career.GetHuntCount("wolf"));
		Assert.Equal(0, career.GetHuntCount("bear"));
		Assert.Equal(new Vector3(1, 2, 3), career.GetRegionPosition(RegionId.Home));
		Assert.Equal(2, career.CountTagInstances(Adventure.Tag.MotivationPagan));
		// Rewrites the career in the v1 form to show that LoadSyncV1 reads the same serialized
		// data.
		SaveManager.SetString("Career", JsonUtility.ToJson(career.GetSerializable()));
		Assert.Equal(2, CareerData.LoadSyncV1().GetHuntCount("wolf"));
	}

	[Fact]
	public void J84_CharacterWithAnUnknownBuildingLoads() {
		// A saved building the perk catalogue no longer knows is passed over when the character loads.
		NewPlayer();
		Player.GetCharacterData().AddHomeUpgrade(Perk.Get("home_main_0"));
		Saves.Save(false);
		EngineHost.Reset();
		// Inserts an id the perk catalogue lacks next to home_main_0 in the stored JSON, and the
		// load drops it.
		PlayerPrefsElite.SetString("GameStateLocal", PlayerPrefsElite.GetString("GameStateLocal").Replace("\"home_main_0\"", "\"home_main_0\",\"home_gone_0\""));
		NewPlayer();
		Assert.Equal(new[] { "home_main_0" }, Player.GetCharacterData().homeUpgrades.Select(p => p.id));
		SaveManager.SetString("Character", JsonUtility.ToJson(Player.GetCharacterData()));
		Assert.Equal(new[] { "home_main_0" }, CharacterData.LoadSyncV1().homeUpgrades.Select(p => p.id));
	}

	[Fact]
	public void J85_SlotsCycleThroughFiveAndComeBackAfterAClear() {
		// With no slot taken, the current slot is save-0 and the previous one wraps to save-4. The
		// first GetNextSaveSlot hands out save-0 and the next one save-1.
		Assert.False(SaveSlotCycler.HasSaveSlot());
		Assert.Equal("save-0", SaveSlotCycler.GetCurrentSaveSlot());
		Assert.Equal("save-4", SaveSlotCycler.GetPreviousSlot());
		Assert.Equal("save-0", SaveSlotCycler.GetNextSaveSlot());
		Assert.Equal("save-1", SaveSlotCycler.GetNextSaveSlot());
		Assert.True(SaveSlotCycler.HasSaveSlot());
		SaveSlotCycler.Clear();
		Assert.False(SaveSlotCycler.HasSaveSlot());
		SaveSlotCycler.GetNextSaveSlot();
		Assert.True(SaveSlotCycler.HasSaveSlot());
	}

	[Fact]
	public void J85_StoredSlotIsTakenAtTheStart() {
		// The index stored in PlayerPrefs is read at the start, so 3 gives save-3.
		PlayerPrefs.SetInt("SaveSlotCycler_currentSlotIndex", 3);
		Assert.Equal("save-3", SaveSlotCycler.GetCurrentSaveSlot());
	}

	[Fact]
	public void J86_LoadKeepsTheFirstVersionAndStampsThisBuild() {
		// After load and save, firstVersionCode 1.4.16 is kept and versionCode is stamped with
		// this build. The 1.4.15 minimum stays because it does not exceed the build.
		StoredSave("1.4.20", "1.4.16", "1.4.15");
		NewPlayer();
		Saves.Save(false);
		VersionInfo stored = StoredVersion();
		Assert.Equal("1.4.16", stored.firstVersionCode);
		Assert.Equal("1.5.0", stored.versionCode);
		Assert.Equal("1.4.15", stored.minCompatibleVersion);
		Assert.Equal("Release-1.5.0 (2016-9-20)", GameVersion.ToString());
	}

	[Fact]
	public void J86_SaveOfANewerBuildStopsTheGameAtTheStorePage() {
		MakeGame();
		// A minimum of 1.6.0 is above this build's 1.5.0, so the popup appears and the stored
		// minimum is not lowered.
		StoredSave("1.6.0", "1.4.16", "1.6.0");
		NewPlayer();
		Saves.Save(false);
		Assert.Equal("Incompatible version", Popup());
		Assert.Equal("1.6.0", StoredVersion().minCompatibleVersion);
		PressPopup("Update");
		Assert.Contains(GameVersion.googlePlayUrl, Application.openedUrls);
		Assert.True(Application.quitRequested);
	}

	[Theory]
	[InlineData("1.5.0", false)]
	[InlineData("1.4.99", false)]
	[InlineData("1.5.1", true)]
	[InlineData("2.0.0", true)]
	[InlineData("1.6", false)]
	public void J86_OnlyAReadableHigherMinimumBlocks(string minimum, bool blocks) {
		// 1.5.0 and 1.4.99 do not block, 1.5.1 and 2.0.0 do, and two-part "1.6" does not. A save
		// that does not block takes this build's own minimum.
		MakeGame();
		StoredSave("1.5.0", "1.5.0", minimum);
		NewPlayer();
		Assert.Equal(blocks, Popup() == "Incompatible version");
		Assert.Equal(blocks ? minimum : GameVersion.minCompatibleVersion, Saves.LocalSave.versionInfo.minCompatibleVersion);
	}

	[Fact]
	public void S48_BuildingConditionCountsWithItsFactorAndOnlyOnceInAFight() {
		CharacterData christian = new CharacterData();
		christian.AddHomeUpgrade(Perk.Get("home_worship_christian_1"));
		CharacterData pagan = new CharacterData { religion = Religion.Pagan };
		// With the same pagan opponent the level is 3 when the last argument is true and 0 when it
		// is false.
		Assert.Equal(3f, Perk.GetConditionalLevel(christian, Perk.EffectType.Defense));
		Assert.Equal(3f, Perk.GetConditionalLevel(christian, Perk.EffectType.Defense, pagan, true));
		Assert.Equal(0f, Perk.GetConditionalLevel(christian, Perk.EffectType.Defense, pagan, false));
	}
}
