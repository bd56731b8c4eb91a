using UnityEngine;

public class DeletePlayerPrefs : MonoBehaviour {

	// Use this for initialization
	void Start () {
        PlayerPrefs.DeleteAll();
        Debug.Log("PlayerPrefs deleted");
    }
}
