/*
 * While a target is set and the game is unpaused, moves the camera at most maxMovement per second
 * toward a point circling the target, turning at most maxTurn degrees per second toward it.
 */
using UnityEngine;

public class CameraCharacterZoom : MonoBehaviour
{
	public Transform target;
	
	private Vector3 targetPos;
	public Vector3 lookAtOffset = new Vector3(0f, 1.5f, 0f);
	public float distance = 2f;
	public float height = 2.5f;
	public float rotateSpeed = 0.5f;
	public float maxMovement = 1f;
	public float maxTurn = 20f;
	
	void Start()
	{
	}
	
	void LateUpdate()
	{
		if(target && !Game.IsPaused)
		{ 
			// The orbit point is target plus (sin, cos) scaled by distance and raised by height;
			// at Time.time 0 that is (0, 2.5, 2).
			targetPos = target.position + ( Vector3.right*Mathf.Sin(Time.time * rotateSpeed) + Vector3.forward*Mathf.Cos(Time.time * rotateSpeed))*distance + Vector3.up*height;
			
			transform.position = Vector3.MoveTowards(transform.position, targetPos, maxMovement * Time.deltaTime);
			
			transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation((target.position + lookAtOffset) - transform.position + transform.right), maxTurn*Time.deltaTime);
		}
	}
}
