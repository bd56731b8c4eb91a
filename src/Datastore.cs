// Groups of SaveManager's keyed records; each but None has a key prefix (SaveManager.dataStorePrefixes).
public enum Datastore {
	None,
	General,
	PlayerData,
	CharacterData,
	CareerData,
	Opponents,
	Gamestate,
	Stats
}
