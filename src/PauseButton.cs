/*
 * Shows the pause button's renderer and collider only while the game state is Play, and hides both
 * for any other state. The state handler is subscribed in OnEnable and removed in OnDisable.
 */
using UnityEngine;

public class PauseButton : MonoBehaviour {

	public Renderer buttonRenderer;
	
	private Bounds screenBounds;

	void OnEnable () {
		Game.OnStateChange += OnGameStateChange;
	}
	
	void OnDisable(){
		Game.OnStateChange -= OnGameStateChange;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	private void OnGameStateChange(Gamestate newState){
		if(newState == Gamestate.Play){
			buttonRenderer.enabled = true;
			GetComponent<Collider>().enabled = true;
		}else{
			buttonRenderer.enabled = false;
			GetComponent<Collider>().enabled = false;
		}
	}
	
	private void OnMouseUp(){
	}

	
}
