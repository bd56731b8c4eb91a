// Stands in for MeleeWeaponTrail (the weapon-trail component asset), with only what src calls: the Emit switch, which
// would start and stop drawing the trail; nothing is drawn in this engine stand-in.
using UnityEngine;

public class MeleeWeaponTrail : MonoBehaviour {
	public bool Emit;
}
