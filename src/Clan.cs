// A character's clan. The numbers index CareerData.defeatedClans and TotalStats.charactersClan.
// NoClan is the 0 of a new CharacterData; None is a second name for it.
public enum Clan {
	NoClan = 0,
	Elk = 1,
	Bear = 2,
	Eagle = 3,
	Clanless = 4,
	Foreigner = 5,
	Darkness = 6,
	None = NoClan
}
