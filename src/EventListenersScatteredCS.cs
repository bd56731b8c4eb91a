using UnityEngine;
using System;

public class EventListenersScatteredCS : MonoBehaviour
{
	public enum MyEvents{    // Add any new events that you'd like to this list
		CHANGE_COLOR,		 // You can have as many event types as you'd like
		JUMP,
		LENGTH					// Represents the length of the enum. It needs to be the last item on this list
	}
	
	private Vector3 towardsRotation;		// New Vector3 for random rotations
	private float turnForIter;				// Used for tracking time spent turning
	private float turnForLength = 0.5f;		// Length of turn time
	private Vector3 fromColor;				// Start color

	void Awake(){
		// Set listener and event max's to be higher than normal, since we're making a lot of objects to test with
		LeanTween.LISTENERS_MAX = 100;
		LeanTween.EVENTS_MAX = (int)MyEvents.LENGTH;

		fromColor = new Vector3(GetComponent<Renderer>().material.color.r , GetComponent<Renderer>().material.color.g, GetComponent<Renderer>().material.color.b);
	}

	// Use this for initialization
	void Start ()
	{
		// Add all the tweens to the listener dispatch. Allows us to call them from anywhere in code
		LeanTween.addListener(gameObject, (int)MyEvents.CHANGE_COLOR, changeColor);
		LeanTween.addListener(gameObject, (int)MyEvents.JUMP, jumpUp);
	}


	void jumpUp (LTEvent e){
		// Jump up when desired
		GetComponent<Rigidbody>().AddRelativeForce(	Vector3.forward*300.0f );
	}

	void changeColor (LTEvent e){
		Transform callerTransform = (Transform)e.data;

		// Get how far the object is. This will stagger the collision events being listened to based on how far away they are
		float dist = Vector3.Distance(callerTransform.position, transform.position);
		// Get a random color between white and black
		Vector3 toColor = new Vector3(UnityEngine.Random.Range(0f,1f), 0f ,UnityEngine.Random.Range(0f,1f));
	
		LeanTween.value(gameObject, updateColor, fromColor, toColor, 0.8f).setRepeat(2).setLoopPingPong().setDelay(dist*0.05f);
	}

	void updateColor(Vector3 v){
		GetComponent<Renderer>().material.color = new Color(v.x, v.y, v.z );
	}

    // If the ball collides with anything, switch to a new turning direction
    void OnCollisionEnter(Collision collision) {
        if (collision.gameObject.layer != 2) {
	        towardsRotation = new Vector3(0, 0, UnityEngine.Random.Range(-180,180));
		}
    }

    // Keep turning while there is still turn time left
    void OnCollisionStay(Collision collision)
    {
		if (collision.gameObject.layer != 2)
		{
			turnForIter = 0;
			turnForLength = UnityEngine.Random.Range(0.5f, 1.5f);
		}
    }

	void FixedUpdate(){
		// If there is time left to rotate
		if (turnForIter < turnForLength) {
			// Rotate at the same time as the turning
			GetComponent<Rigidbody>().MoveRotation(GetComponent<Rigidbody>().rotation * Quaternion.Euler(towardsRotation *  Time.deltaTime ));
			// Add to how long rotation has been occurring
			turnForIter += Time.deltaTime;
		}
		// Move the ball forward relative to the ball itself since its rotating
		GetComponent<Rigidbody>().AddRelativeForce(	Vector3.down*4.5f );
	}

	// Touching the ball with the mouse causes events to fire
	void OnMouseDown(){
	
		// Fire off jump up event when we pressed the key while pressing the ball
		if (Input.GetKey (KeyCode.J)) {
			LeanTween.dispatchEvent((int)MyEvents.JUMP);
		} else {
			// Fire off event on all other colliding objects. Send the transform of this collision so we can get a distance to it
			LeanTween.dispatchEvent((int)MyEvents.CHANGE_COLOR, transform);
		}
	}
}
