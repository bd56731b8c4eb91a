/*
 * Turns one touch or one mouse button into a per-frame pointer reading: gesture phase, a contact
 * flag, and position and motion divided by screen width and height, so they run from 0 to 1 across
 * the screen. Call Update once per frame before reading the properties, since they only return
 * what the last Update stored.
 */
using UnityEngine;

public class TouchOrMouseInput {

    private TouchPhase _phase;

    private Vector2 _deltaPosition = Vector2.zero;

    private bool _isTouching;

    private Vector2 _position = Vector2.zero;

    private float _deltaTime;

    bool isTouch;

    int mouseOrTouchIndex;

    public TouchOrMouseInput () : this(0) {

    }

    public TouchOrMouseInput(int mouseOrTouchIndex) {
        this.mouseOrTouchIndex = mouseOrTouchIndex;
        this.isTouch = Input.touchSupported;
    }

    public TouchPhase phase {
        get { return _phase; }
    }

    public Vector2 deltaPosition {
        get { return _deltaPosition; }
    }

    public bool isTouching {
        get { return _isTouching; }
    }

    public Vector2 position {
        get { return _position; }
    }

    public float deltaTime {
        get { return _deltaTime; }
    }

    public void Update () {
        if (isTouch) {
            UpdateWithTouch ();
        } else {
            UpdateWithMouse ();
        }
    }

    void UpdateWithTouch () {
        // Index 1, for example, needs two fingers down. With no such touch, position, delta and
        // time keep their last values.
        if (Input.touchCount > mouseOrTouchIndex) {
            _isTouching = true;
            _phase = Input.touches[mouseOrTouchIndex].phase;
            _deltaPosition.x = Input.touches[mouseOrTouchIndex].deltaPosition.x / Screen.width;
            _deltaPosition.y = Input.touches[mouseOrTouchIndex].deltaPosition.y / Screen.height;
            _position.x = Input.touches[mouseOrTouchIndex].position.x / Screen.width;
            _position.y = Input.touches[mouseOrTouchIndex].position.y / Screen.height;
            _deltaTime = Input.touches[mouseOrTouchIndex].deltaTime;
        } else {
            _isTouching = false;
            _phase = TouchPhase.Canceled;
        }
    }

    void UpdateWithMouse () {
        if (Input.GetMouseButton (mouseOrTouchIndex) || Input.GetMouseButtonDown (mouseOrTouchIndex) || Input.GetMouseButtonUp (mouseOrTouchIndex)) {
            _isTouching = true;
            // The delta is taken before _position is overwritten, so it measures from the previous
            // frame's position; swapping the order would give zero.
            _deltaPosition.x = Input.mousePosition.x / Screen.width - _position.x;
            _deltaPosition.y = Input.mousePosition.y / Screen.height - _position.y;
            _deltaTime = Time.deltaTime;
            _position.x = Input.mousePosition.x / Screen.width;
            _position.y = Input.mousePosition.y / Screen.height;
            // Release is tested first, so a frame with both press and release reports Ended.
            if (Input.GetMouseButtonUp (mouseOrTouchIndex)) {
                _phase = TouchPhase.Ended;
            } else if (Input.GetMouseButtonDown (mouseOrTouchIndex)) {
                _phase = TouchPhase.Began;
                // On press the stored position comes from an earlier gesture, so the delta is
                // cleared.
                _deltaPosition = Vector2.zero;
            } else if (Vector2.SqrMagnitude (_deltaPosition) > 0.0003f) {
                _phase = TouchPhase.Moved;
            } else {
                _phase = TouchPhase.Stationary;
            }
        } else {
            _isTouching = false;
            _phase = TouchPhase.Canceled;
            _deltaPosition = new Vector2(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height) - _position;
        }
    }
}
