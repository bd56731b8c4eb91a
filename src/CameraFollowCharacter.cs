/*
 * Eases the camera toward a fixed offset and angle from a target during play, with speed caps that
 * rise after the first screen tap at home.
 */
using UnityEngine;

public class CameraFollowCharacter : MonoBehaviour 
{
	public Transform target;
	public Vector3 offset = new Vector3(0, 10, -5);
	public Vector3 rotation = new Vector3(55, 0, 0);
	public float maxMovement = 5;
	public float maxTurn = 20;

	float maxMovementNormal = 20;
	float maxTurnNormal = 30;

	private Vector3 targetPos;
	private Transform tr;

	void OnEnable ()
	{
		tr = this.transform;
		if (target != null) {
			tr.position = target.position + offset;
			tr.eulerAngles = rotation;
		}
	}

	void LateUpdate ()
	{
		if (target && Game.Instance.State == Gamestate.Play && !Game.IsPaused) {
			if (Time.deltaTime > 0) {
				targetPos = target.position + offset;
				// MoveTowards caps each step: at 5 units per second and 60 frames, that is about
				// 0.083 units per frame.
				tr.position = Vector3.MoveTowards(transform.position, targetPos, maxMovement * Time.deltaTime);
				tr.rotation = Quaternion.RotateTowards(tr.rotation, Quaternion.Euler(rotation), maxTurn * Time.deltaTime);
			}
			
			if (Home.Instance != null && Home.Instance.screenTapped) {
				maxMovement = maxMovementNormal;
				maxTurn = maxTurnNormal;
			}
		}
	}
}
