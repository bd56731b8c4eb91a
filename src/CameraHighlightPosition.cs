/*
 * Marks a rotating or animated menu camera shot with its distance, height, speed, duration and far
 * plane, and registers itself with MainMenuCamera on Start.
 */
using UnityEngine;

public class CameraHighlightPosition : MonoBehaviour {

	public enum CameraType
	{
		Undefined,
		Rotate,
		Animation
	}

	public Transform animationParent;
	public CameraType type = CameraType.Rotate;
	public float distance = 30f;
	public float height = 10f;
	public float rotateSpeed = 1f;
	public float time = 10f;
	public float cameraFar = 50f;
	
	void Start () {
		MainMenuCamera.RegisterLocation (this);
	}
}
