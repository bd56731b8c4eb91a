using UnityEngine;
using System.Collections.Generic;

public class CharacterInfoDisplay {
	const int minLines = 3;
	const int playerLines = 0;
	static float sh;
	static Texture background;
	
	Rect area, staticTextArea, staticTextBounds, infoBoxBounds, infoBoxArea;
	CharacterData data;
	Warrior warrior;
	string staticString = string.Empty;
	Vector2 scrollPosMain = Vector2.zero;
	Vector2 scrollPosInfo = Vector2.zero;
	Vector3 lastMousePos;
	string detailText = string.Empty;
	float lineHeight = 13f;
	int selection = -1;
	bool isPlayer;
	List<Perk> equipmentList;
	
	
	public CharacterInfoDisplay(Warrior warrior, Rect area, bool isPlayer) {
		sh = Screen.height;
		this.area = area;
		this.warrior = warrior;
		data = warrior.characterData;
		background = Resources.Load("characterInfoBackground") as Texture;
		this.isPlayer = isPlayer;
		infoBoxBounds = new Rect(this.area.x, this.area.y + this.area.height - sh * 0.3f, this.area.width, sh * 0.3f);
		staticTextBounds = new Rect(this.area.x, this.area.y, this.area.width, this.area.height * 0.65f);
		staticTextArea = new Rect(0f, 0f, area.width, 20f);
		infoBoxArea = new Rect(0f, 0f, area.width, 20f);
		MakeText();
	}
	
	public CharacterInfoDisplay(Warrior warrior, Rect area) : this (warrior, area, false) {
		
	}
	
	public void MakeText() {
		
		staticString = data.name + "\nLevel " + data.level + "\n";
		for (int i = 0; i < data.perks.Count; i++) {
			staticString += ("\n" + Perk.Get (data.perks[i]).name);
		}
		if (warrior.weapon || warrior.shield) staticString += "\n";
		if (warrior.weapon) {
			staticString += "\n" + warrior.weapon.GetComponent<Equipment>().text;
		}
		if (warrior.shield) {
			staticString += "\n" + warrior.shield.GetComponent<Equipment>().text;
		}
		
		string wepString = warrior.weapon ? warrior.weapon.GetComponent<Equipment>().id : null;
		string shieldString = warrior.shield ? warrior.shield.GetComponent<Equipment>().id : null;
		equipmentList = new List<Perk>();
		Perk p;
		for (int i = 0; i < warrior.characterData.selectedEquipment.Count; i++) {
			if (warrior.characterData.selectedEquipment[i] != wepString &&
			    warrior.characterData.selectedEquipment[i] != shieldString) {
				p = Equipment.GetEquipmentPerk(warrior.characterData.selectedEquipment[i]);
				equipmentList.Add(p);
				staticString += ("\n" + p.name);
			}
		}
		
	}
	
	public void DrawStatic() {

		staticTextArea.height = GUI.skin.GetStyle("perkliststring").CalcHeight(new GUIContent(staticString), staticTextArea.width);
		lineHeight = staticTextArea.height 
			/ (data.perks.Count + minLines + (isPlayer ? playerLines : 0) + 
			(   (warrior.weapon || warrior.shield)  
			    ? 1 : 0) + (warrior.weapon ? 1 : 0)
			   + (warrior.shield ? 1 : 0)
			   + equipmentList.Count);
		
		GUI.Box (area, background);
		scrollPosMain = ScreenManager.GetScrollPos (scrollPosMain, staticTextBounds, lastMousePos, staticTextArea.height);
		GUI.BeginScrollView(staticTextBounds, scrollPosMain, staticTextArea);
		for (int i = 0; i < data.perks.Count; i++) {
			if (selection == i) {
				GUI.Box (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 )) + 3 + i),
				                  lineHeight * 12f, lineHeight), string.Empty, "selected");
			}
			if (GUI.Button (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 )) + 3 + i),
				                  lineHeight * 12f, lineHeight), string.Empty, "perkButtonInvisible")) {
				
				selection = i;
				detailText = Perk.Get (data.perks[i]).description + "\n\n" + Perk.GetEffectText(data.perks[i]);
				if (Perk.Get (data.perks[i]).condition == Perk.Condition.NonCombat) detailText += " (Non-Combat Perk)";
			}
		}
		
		if (warrior.weapon) {
			
			if (selection == data.perks.Count) {
				GUI.Box (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ 3 + data.perks.Count + 1),
				                  lineHeight * 12f, lineHeight), string.Empty, "selected");
			}
			if (GUI.Button (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ 3 + data.perks.Count + 1),
				                  lineHeight * 12f, lineHeight), string.Empty, "perkButtonInvisible")) {
				
				selection = data.perks.Count;
				Perk p = warrior.weapon.GetComponent<Equipment>().GetPerk();
				detailText = p.description + "\n\n" + Perk.GetEffectText(p);
			}
		}
		if (warrior.shield) {
			
			if (selection == data.perks.Count + 1) {
				GUI.Box (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ 3 + data.perks.Count + (warrior.weapon ? 2 : 1)),
				                  lineHeight * 12f, lineHeight), string.Empty, "selected");
			}
			if (GUI.Button (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ 3 + data.perks.Count + (warrior.weapon ? 2 : 1)),
			                  lineHeight * 12f, lineHeight), string.Empty, "perkButtonInvisible")) {
				
				selection = data.perks.Count + 1;
				Perk p = warrior.shield.GetComponent<Equipment>().GetPerk();
				detailText = p.description + "\n\n" + Perk.GetEffectText(p);
			}
		}
		
		// The extra items follow the blank line and the weapon and shield lines that are shown.
		int equipmentLine = 3 + data.perks.Count + ((warrior.weapon || warrior.shield) ? 1 : 0) + (warrior.weapon ? 1 : 0) + (warrior.shield ? 1 : 0);
		for (int i = 0; i < equipmentList.Count; i++) {
			if (selection == data.perks.Count + 2 + i) {
				GUI.Box (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ equipmentLine + i),
				                  lineHeight * 12f, lineHeight), string.Empty, "selected");
			}
			if (GUI.Button (new Rect(staticTextArea.width * 0.5f - lineHeight * 6f, lineHeight * (((isPlayer ? playerLines : 0 ))+ equipmentLine + i),
				                  lineHeight * 12f, lineHeight), string.Empty, "perkButtonInvisible")) {
				
				selection = data.perks.Count + 2 + i;
				detailText = equipmentList[i].description + "\n\n" + Perk.GetEffectText(equipmentList[i]);
			}
		}
		GUI.Label (staticTextArea, staticString, "perkliststring");
		GUI.EndScrollView ();
		
		infoBoxArea.height = GUI.skin.GetStyle("smaller").CalcHeight(new GUIContent(detailText), infoBoxArea.width);
		scrollPosInfo = ScreenManager.GetScrollPos (scrollPosInfo, infoBoxBounds, lastMousePos, infoBoxArea.height);
		GUI.BeginScrollView(infoBoxBounds, scrollPosInfo, infoBoxArea);
		GUI.Label (infoBoxArea, detailText, "smaller");
		GUI.EndScrollView ();
		
		lastMousePos = Input.mousePosition;
	}
	

		
}
