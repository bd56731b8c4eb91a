/*
 * Keeps this object at the target's position plus offset, moved after all Updates so it follows
 * the target's final place in the frame. Without a target it stays where it is.
 */
using UnityEngine;

public class FollowTarget : MonoBehaviour {
	public Transform target;
	public Vector3 offset;

	void LateUpdate() {
		if (target != null) {
			transform.position = target.position + offset;
		}
	}
}
