/*
 * Shows the player's living character on start: its name and a summary of level, perks, glory,
 * wealth, epic points and age. At quality level 2 or above it also shows a posed 3D model, with
 * the shield and weapon moved to their own anchor points. With no character, or a dead one, the
 * whole object is deactivated.
 */
using UnityEngine;

public class PreviousCharacterView : MonoBehaviour {
	
	public Transform warriorPos;
	public Transform shieldPos;
	public Transform weaponPos;

	public TextMesh nameTextObject;
	public TextMesh statsObject;
	
	void Start() {
	
		if(Player.GetCharacterData() != null && Player.GetCharacterData().isAlive){
			CharacterData c = Player.GetCharacterData();
			
			// Below quality level 2 the model is skipped, but the text is still filled in.
			if(QualitySettings.GetQualityLevel() >= 2){
				
				if (Debug.isDebugBuild) {
				    Debug.Log("Creating previous character...");			
				}	
				GameObject creation = CharacterFactory.Instance.GetPoseCharacter(c);
				Warrior warrior = creation.GetComponent<Warrior>();

				creation.transform.parent = warriorPos;
				creation.transform.position = warriorPos.position;
				creation.transform.rotation = warriorPos.rotation;
				
				warrior.Init();
				warrior.InitEquipment(false);
				
				// Shield and weapon are re-parented after InitEquipment so they sit on the display
				// anchors, with position and rotation zeroed relative to them.
				warrior.shield.transform.parent = shieldPos;
				warrior.shield.transform.localPosition = Vector3.zero;
				warrior.shield.transform.localRotation = Quaternion.identity;				
				
				warrior.weapon.transform.parent = weaponPos;
				warrior.weapon.transform.localPosition = Vector3.zero;
				warrior.weapon.transform.localRotation = Quaternion.identity;				
			}else{
				if (Debug.isDebugBuild) {
				    Debug.Log("Didn't create previous character because of quality setting is too low - " + QualitySettings.GetQualityLevel());
				}
			}
				
				
			nameTextObject.text = c.name;
			statsObject.text = CreateMainText();
				
		}else{
			gameObject.SetActive(false);
		}
		
		
	}
	
	private string CreateMainText()
	{
        CharacterData c = Player.GetCharacterData();
        CareerData charCareer = Player.GetCareerData();
		string text = string.Empty;
		
		text += "Level " + c.level;
						
		// The clan part comes from perks[0] and the religion part from perks[1]. A level 5
		// character that is clanless and worldly reads "Level 5 warrior"; one with a clan but a
		// worldly religion ends with " member".
		if (c.clan != Clan.Clanless) {
			text += " " + Perk.Get(c.perks[0]).name;
		}
				
		if(c.religion != Religion.Worldly){
			text += " " + Perk.Get(c.perks[1]).name;	
		} else if(c.clan != Clan.Clanless){
			text += " member";
		} else{
			text += " warrior";
		}
		
		text += "\nGlory: " + Player.GetCareerData().glory + " " + Glory.GetGloryDescription(charCareer.glory);
		
		text += "\nWealth: $" + Player.GetCareerData().money;
		text += "\nEpic Points: €" + Player.GetPlayerData().epicPoints;
		text += "\nAge: " + Aging.GetAgeTitle(Player.GetCharacterData().aging);
		
		return text;
	}
}
