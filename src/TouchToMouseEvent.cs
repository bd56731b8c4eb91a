/*
 * Turns a tap or a click into the custom mouse messages of the 3D buttons. The first touch (or,
 * with no touch, the left mouse button) is cast as a ray from touchCamera (this object's camera,
 * else the main camera) into the scene, up to the camera's far plane and only against the layers in
 * layerMask, and the collider's game object it hits receives:
 * OnMouseDownCustom on press, OnMouseCustom each frame while held over it, OnMouseUpCustom on
 * release (to the object that got the press) and OnMouseUpAsButtonCustom when the release is over
 * that same object. Receivers are optional. isTouched tells whether a press that hit a collider
 * is going on this frame, so a caller can keep that input from other handlers.
 * A disabled camera takes no input. Scripts that poll HandleTouch themselves (HomeGUI) take over
 * from this component's own Update; each frame is handled only once.
 */
using UnityEngine;

public class TouchToMouseEvent : MonoBehaviour {
	public Camera touchCamera;
	public int layerMask = Physics.DefaultRaycastLayers;

	public bool isTouched { get; private set; }

	private GameObject pressed;
	private bool polled;
	private int handledFrame = -1;

	void Update() {
		if (!polled)
			Handle();
	}

	public void HandleTouch() {
		polled = true;
		Handle();
	}

	private void Handle() {
		if (handledFrame == Time.frameCount)
			return;
		handledFrame = Time.frameCount;

		Camera cam = touchCamera;
		if (cam == null)
			cam = GetComponent<Camera>();
		if (cam == null)
			cam = Camera.main;

		bool down, held, up;
		Vector3 position;
		if (Input.touchCount > 0) {
			Touch touch = Input.touches[0];
			down = touch.phase == TouchPhase.Began;
			up = touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled;
			held = !down && !up;
			position = touch.position;
		}
		else {
			down = Input.GetMouseButtonDown(0);
			up = Input.GetMouseButtonUp(0);
			held = !down && !up && Input.GetMouseButton(0);
			position = Input.mousePosition;
		}

		if (cam == null || !cam.enabled) {
			pressed = null;
			isTouched = false;
			return;
		}

		GameObject hitObject = null;
		if (down || held || up) {
			RaycastHit hit;
			if (Physics.Raycast(cam.ScreenPointToRay(position), out hit, cam.farClipPlane, layerMask))
				hitObject = hit.collider.gameObject;
		}

		if (down) {
			pressed = hitObject;
			if (pressed != null)
				pressed.SendMessage("OnMouseDownCustom", SendMessageOptions.DontRequireReceiver);
		}

		isTouched = pressed != null;

		if (held && pressed != null && hitObject != null)
			hitObject.SendMessage("OnMouseCustom", SendMessageOptions.DontRequireReceiver);

		if (up && pressed != null) {
			GameObject target = pressed;
			pressed = null;
			target.SendMessage("OnMouseUpCustom", SendMessageOptions.DontRequireReceiver);
			if (target != null && hitObject == target)
				target.SendMessage("OnMouseUpAsButtonCustom", SendMessageOptions.DontRequireReceiver);
		}
	}
}
