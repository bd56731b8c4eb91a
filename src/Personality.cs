// A character's personality; every value but Neutral has a perk with its lower-case name.
public enum Personality {
	Neutral = 0,
	Conservative,
	Friendly,
	Impulsive,
	Loner,
	Moody,
	OpenMinded,
	Organized,
	Selfish,
	Social,
	Stable
}
