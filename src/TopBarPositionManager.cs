using UnityEngine;

public class TopBarPositionManager : MonoBehaviour {

	private Vector3 origPos;
	public float xOffset = 0.01f;

	// Use this for initialization
	void Start () {
		origPos = transform.localPosition;
	}
	
	// Update is called once per frame
	void Update ()
    {
	    if (Combat.state == Gamestate.Play)
	    {
	        transform.localPosition = origPos + Vector3.right*xOffset;
	    }
	    else
	    {
	        transform.localPosition = origPos;
	    }
	}
}
