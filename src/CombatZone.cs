/*
 * The arena's trigger zone: a fighter inside the zone moves at MoveSpeed times its speed, gains
 * DefenseModifier defence and, in an edge zone, neither retreats nor backs off at full speed. The
 * zone tells a fighter when it enters and leaves.
 */
using UnityEngine;

public class CombatZone : MonoBehaviour {
	public float MoveSpeed = 1f;
	public float DefenseModifier = 0f;
	public bool IsEdge;

	void OnTriggerEnter(Collider col) {
		Warrior warrior = GetWarrior(col);
		if (warrior)
			warrior.AddZone(this);
	}

	void OnTriggerExit(Collider col) {
		Warrior warrior = GetWarrior(col);
		if (warrior)
			warrior.RemoveZone(this);
	}

	static Warrior GetWarrior(Collider col) {
		if (col == null)
			return null;
		return col.attachedRigidbody ? col.attachedRigidbody.GetComponent<Warrior>() : col.GetComponentInParent<Warrior>();
	}
}
