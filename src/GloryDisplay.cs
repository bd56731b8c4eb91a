/*
 * Every frame, refreshes the glory and level texts for the current career and character. It also
 * shortens a hide plane as experience grows toward the next level.
 */
using UnityEngine;

public class GloryDisplay : MonoBehaviour {

	public TextMesh gloryTextObject;
	public TextMesh levelTextObject;
	public Transform hidePlane;
	public float hidePlaneLength = 2.5f;
	
	void Update () {
		if(Player.GetCareerData() != null && Player.GetCharacterData() != null){
			gloryTextObject.text = Player.GetCareerData().glory.ToString();
			levelTextObject.text = Player.GetCharacterData().level.ToString();
			
			float expToLevel = Experience.GetExpForNextLevel(Player.GetCharacterData().level, Player.GetCareerData().version);
			// A zero or negative requirement would divide by zero, so the plane stays at full
			// length.
			if(expToLevel <=0){
				hidePlane.localScale = new Vector3(hidePlaneLength, hidePlane.localScale.y, hidePlane.localScale.z);
			}
			else {
				// Example: 30 of 120 experience leaves 0.75, so the plane is 1.875 at the default
				// 2.5; 1f forces float division and Clamp01 keeps the scale within
				// 0..hidePlaneLength.
				hidePlane.localScale = new Vector3(hidePlaneLength*Mathf.Clamp01(1-1f*Player.GetCareerData().experience/expToLevel), hidePlane.localScale.y, hidePlane.localScale.z);
			}
		}
	}
}
