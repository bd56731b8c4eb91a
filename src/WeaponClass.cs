// The kind of a weapon; Undefined when a warrior holds none.
public enum WeaponClass {
	Undefined = 0,
	Spear,
	Axe,
	Knife,
	Sword,
	Mace
}
