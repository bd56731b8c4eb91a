// A character's gender. Both (0) means "either" where adventures and tokens are gender-specific.
public enum Gender {
	Both = 0,
	Male = 1,
	Female = 2
}
