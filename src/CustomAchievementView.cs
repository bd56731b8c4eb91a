/*
 * Start calls Init, whose body is empty.
 */
using UnityEngine;

public class CustomAchievementView : MonoBehaviour {

	void Start() {
		Init();
	}
	
	void Init() {
	}

}
