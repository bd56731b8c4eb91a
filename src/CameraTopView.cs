/*
 * Drives a top-down camera from touch, mouse and keypad input. HandleTouch runs each frame during
 * unpaused play: it samples ground height, pans a logical position by drag and fling momentum,
 * zooms by keypad or pinch, then tilts the camera by height and writes the clamped position.
 * HandleTaps is called from outside and turns short taps on colliders into OnPlayerActivate
 * messages.
 */
using UnityEngine;
using System.Collections.Generic;


public class CameraTopView : MonoBehaviour
{
	/// <summary>
	/// minPos and maxPos bound world x and z; their y component clamps z.
	/// </summary>
	public Vector2 minPos;
	public Vector2 maxPos;
	public float minHeight = 5;
	public float maxHeight = 20;
	public float moveSpeed = 0.0045f;
	public float zoomSpeedPinch = 5;
	public float zoomSpeedKeyboard = 5;
	public Collider ground;
	Vector3 cameraEuler = new Vector3(45, 0, 0);
	Vector3 cameraMaxEuler = new Vector3(75, 0, 0);

	float groundHeight;
	public float lastPinch = -1;
	[SerializeField]
	private float currentHeight = 10;

	// Momentum and average finger movement.
	List<Vector3> touchMemory = new List<Vector3>();

	float momentumReductionRate = 2500; // pixels per square second which is taken away from the momentum

	int maxTouchMemories = 6;

	Vector3 lastTouchPos;

	Ray ray;
	RaycastHit hit;
	float touchTime;
	Collider touchCol;
	Vector3 momentum;

	Vector3 position;

	void Update ()
	{
		HandleTouch();
	}

	public void HandleTouch ()
	{
		if (Game.Instance.State == Gamestate.Play && !Game.IsPaused) {
			GetHeightFromGround();
			HandleMovement();
			HandleKeyZoom();
			HandlePinch();

			// Rotation
			float rotationLerp = (currentHeight - minHeight) / (maxHeight - minHeight); // 0 .. 1
			// At height 10 with the default 5 to 20 range, the lerp is 1/3, giving a 55-degree
			// pitch.
			transform.eulerAngles = Vector3.Lerp(cameraEuler, cameraMaxEuler, rotationLerp);

			// Zero at maxHeight and negative below it: at height 10 the camera shifts 7.5 units
			// toward -z.
			float offsetForRotation = 0.75f * (currentHeight - maxHeight);

			// Apply rotation
			position.x = Mathf.Clamp(position.x, minPos.x, maxPos.x);
			position.z = Mathf.Clamp(position.z, minPos.y, maxPos.y);
			// y is rebuilt each frame from the ground and currentHeight, so zoom acts only through
			// currentHeight.
			position.y = groundHeight + currentHeight;
			transform.position = position + (Vector3.forward * offsetForRotation);
		}
	}

	void OnEnable () {
		transform.localEulerAngles = cameraEuler;
		position = transform.position;
		Zoom(0);
	}

	void GetHeightFromGround ()
	{
		if (ground == null) {
			return;
		}

		// A miss keeps the previous groundHeight.
		ray = new Ray(transform.position, -Vector3.up);
		if (ground.Raycast(ray, out hit, 100)) {
			groundHeight = hit.point.y;
		}
	}

	void HandleMovement ()
	{
		// Two fingers do not pan; when one lifts, the drag origin resets to the remaining finger
		// so panning resumes without a jump.
		if (Input.touchCount == 2) {
			// Set last position if one finger was lifted
			if (Input.touches[0].phase == TouchPhase.Ended && Input.touches[1].phase != TouchPhase.Ended) {
				lastTouchPos = Input.touches[1].position;
			}
			else if (Input.touches[1].phase == TouchPhase.Ended && Input.touches[0].phase != TouchPhase.Ended) {
				lastTouchPos = Input.touches[0].position;
			}
		}
		else if (Input.touchCount < 2) {
			if (Input.GetMouseButtonDown(0)) {
				touchMemory.Clear();
				momentum = Vector3.zero;
				lastTouchPos = Input.mousePosition;
			}
			else if (Input.GetMouseButtonUp(0)) {
				// Check for a recent stop.
				if (touchMemory.Count > 0 && touchMemory[touchMemory.Count - 1] == Vector3.zero) {
					// A final zero sample means the finger held still before release, so there is
					// no fling.
					momentum = Vector3.zero;
				}
				else {
					// Calculate the average over the memories.
					Vector3 totalMovement = Vector3.zero;
					// The sum is divided by maxTouchMemories rather than the sample count, so
					// short drags fling less: three samples of 600 px/s give 0.5 × 1800 / 6 = 150
					// px/s.
					for (int i = 0; i < touchMemory.Count; ++i) {
						totalMovement += touchMemory[i];
					}

					// Assign to the momentum.
					momentum = 0.5f * totalMovement / maxTouchMemories;
				}
			}

			if (Input.GetMouseButton(0)) {
				// Dragging 100 pixels at height 10 moves the camera 4.5 units the opposite way, so
				// the ground follows the finger.
				position -= new Vector3(Input.mousePosition.x - lastTouchPos.x, 0, Input.mousePosition.y - lastTouchPos.y) * moveSpeed * currentHeight;

				// Memorize touch movement.
				touchMemory.Add((Input.mousePosition - lastTouchPos) / Time.deltaTime);
				if (touchMemory.Count > maxTouchMemories) {
					touchMemory.RemoveAt(0);
				}
			}
			else {
				// Coasting
				position -= new Vector3(momentum.x, 0, momentum.y) * moveSpeed * currentHeight * Time.deltaTime;
				// Momentum falls linearly, so 1000 px/s coasts to rest in 0.4 seconds.
				momentum = Vector3.MoveTowards(momentum, Vector3.zero, Time.deltaTime * momentumReductionRate);
			}

			lastTouchPos = Input.mousePosition;
		}
	}

	void HandleKeyZoom ()
	{
		if (Input.GetKey(KeyCode.KeypadMinus)) {
			Zoom(Time.deltaTime * zoomSpeedKeyboard);
		}
		if (Input.GetKey(KeyCode.KeypadPlus)) {
			Zoom(-Time.deltaTime * zoomSpeedKeyboard);
		}
	}

	void HandlePinch ()
	{
		if (Input.touchCount != 2) {
			// Resetting the baseline stops a new pinch from zooming against a stale distance.
			lastPinch = -1;
		}
		else {
			// Calculate the distance between the fingers.
			float distance = Vector2.Distance(Input.touches[0].position, Input.touches[1].position);

			// Check for a valid last pinch, and calculate the camera zoom.
			if (lastPinch >= 0) {
				// Calculate the amount of zoom.
				float amount = (lastPinch - distance) * zoomSpeedPinch;

				// Fingers spreading 10 pixels apart give -50, which raises the camera.
				Zoom(amount);
			}

			lastPinch = distance;
		}
	}

	void Zoom (float amount)
	{
		// Positive amounts move along the camera's forward vector, which points downward, and so
		// lower it; an amount of zero never moves it.
		if ((amount < 0 && currentHeight < maxHeight) || (amount > 0 && currentHeight > minHeight)) { //< Check if we are within bounds.
			position = position + (transform.forward * amount);

			// Height is measured from the moved position and clamped; HandleTouch then rebuilds y
			// from it.
			currentHeight = position.y - groundHeight;
			currentHeight = Mathf.Clamp(currentHeight, minHeight, maxHeight);
		}
	}

	public void HandleTaps ()
	{
		ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		bool hitGround = Physics.Raycast(ray, out hit, 500);

		if (hitGround && Input.GetMouseButtonDown(0)) {
			touchCol = hit.collider;
			touchTime = 0;
		}
		else if (Input.GetMouseButton(0)) {
			touchTime += Time.deltaTime;
		}
		else if (Input.GetMouseButtonUp(0)) {
			// A tap counts only if it is released within half a second on the same collider it
			// started on.
			if (hitGround && touchCol != null && touchTime < 0.5f) {
				// Check that the touch began directly on this object-
				if (touchCol == hit.collider) {
					if (touchCol.attachedRigidbody != null) {
						touchCol.attachedRigidbody.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
					}
					else {
						touchCol.SendMessage("OnPlayerActivate", SendMessageOptions.DontRequireReceiver);
					}
				}
			}

			touchCol = null;
		}
	}
}
