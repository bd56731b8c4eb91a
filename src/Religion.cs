// A character's religion. The numbers index CareerData.defeatedReligions.
public enum Religion {
	NoReligion = 0,
	Christian = 1,
	Pagan = 2,
	Worldly = 3
}
