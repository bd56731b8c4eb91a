/*
 * Activates the linked customization when the player triggers this entry, unless its enabled flag
 * is already set.
 */
using UnityEngine;

public class CustomizationEntry : MonoBehaviour {
	public Customization customization;

	public void OnPlayerActivate(){
		if(Debug.isDebugBuild)
			Debug.Log("Hitting customization");
		if(!customization.enabled) {
			if(Debug.isDebugBuild)
				Debug.Log("Activating customization disabled");
			customization.Activate();
		}
	}
}
