/*
 * The hunts of HuntFactory. The names are keys of the saved hunt counts and of hunt unlocks; the
 * numbers are what hunting spots in the scenes hold.
 */
public enum HuntId {
	Fishing,
	ThickwoodFishing,
	Bear,
	Tier1,
	ThickwoodTier1,
	RuinedVillage1,
	Tier2,
	ThickwoodTier2,
	Tier3,
	ForeignStrongholdT3,
	Beaver,
	RuinedVillage2
}
