/*
 * Rotates the target around its vertical axis while the pointer is held, by the horizontal mouse
 * movement since the last frame.
 */
using UnityEngine;

public class CharacterRotator : MonoBehaviour {

    bool isDragging;
    Vector3 lastMousePosition;
    [SerializeField] Transform target;
    [SerializeField] float rotateSpeed = 1;

    public void OnPointerDown() {
        isDragging = true;
        lastMousePosition = Input.mousePosition;
    }

    public void OnPointerUp() {
        isDragging = false;
    }

    void Update() {
		if (isDragging)
        {
            float amount = (Input.mousePosition.x - lastMousePosition.x) * rotateSpeed;
            target.Rotate(-Vector3.up * amount);
        }

        // Updated every frame, even when not dragging, so a new drag starts with no jump; for
        // example, moving 10 pixels at speed 1 rotates -10 degrees about local Y.
        lastMousePosition = Input.mousePosition;
	}
}
