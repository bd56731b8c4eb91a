/*
 * Lists up to ten dead characters from the graveyard, either across all clans or for one clan, in
 * the order Graveyard.GetCharactersSorted returns. The list is loaded once in Start and kept in
 * memories. The buttons, subscribed only while enabled, change the title and filter that stored
 * list.
 */
using System.Collections.Generic;
using UnityEngine;

public class GraveyardView : MonoBehaviour {
	
	public TextMesh titleObj;
	
	public TextMesh textObj;
	
	public List<CharacterMemory> memories;

	public GenericButton allButton;
	
	public GenericButton elkButton;
	
	public GenericButton eagleButton;
	
	public GenericButton bearButton;
	
	public GenericButton clanlessButton;
	
	private void Start () {
		Graveyard graveyard = new Graveyard();
		// memories is filled only here, so later presses reuse this snapshot.
		memories = graveyard.GetCharactersSorted();
		// The title keeps its scene text until a button is pressed.
		ShowAll();
	}
	
	void OnEnable() {
		if(allButton){
				allButton.OnButtonPress += new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(elkButton){
				elkButton.OnButtonPress += new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(eagleButton){
				eagleButton.OnButtonPress += new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(bearButton){
				bearButton.OnButtonPress += new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(clanlessButton){
				clanlessButton.OnButtonPress += new GenericButton.ButtonPressHandler(OnButtonPress);
		}
	}
	void OnDisable() {
		if(allButton){
				allButton.OnButtonPress -= new GenericButton.ButtonPressHandler(OnButtonPress);
			
		}
		if(elkButton){
				elkButton.OnButtonPress -= new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(eagleButton){
				eagleButton.OnButtonPress -= new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(bearButton){
				bearButton.OnButtonPress -= new GenericButton.ButtonPressHandler(OnButtonPress);
		}
		if(clanlessButton){
				clanlessButton.OnButtonPress -= new GenericButton.ButtonPressHandler(OnButtonPress);
		}
	}
	
	void OnButtonPress(GenericButton button) {
		if(button == allButton){
			titleObj.text = "Best Characters";
			ShowAll();
		}
		else if(button == elkButton){
			titleObj.text = "Best Elk Characters";
			ShowClan(Clan.Elk);
		}
		else if(button == eagleButton){
			titleObj.text = "Best Eagle Characters";
			ShowClan(Clan.Eagle);
		}
		else if(button == bearButton){
			titleObj.text = "Best Bear Characters";
			ShowClan(Clan.Bear);
		}
		else if(button == clanlessButton){
			titleObj.text = "Best Clanless Characters";
			ShowClan(Clan.Clanless);
		}
	}
	
	/// <summary>
	/// Takes the first ten entries, one per line, as name, glory and short date; an empty list
	/// leaves the text empty.
	/// </summary>
	void ShowAll() {
		string s = string.Empty;
		int count = 0;
		for(int i = 0; i < memories.Count && count < 10; ++i) {
			if(count > 0){
				s += "\n";
			}
			s += memories[i].Name + ", " + memories[i].Glory + " Glory, " + memories[i].TimeOfDeath.ToShortDateString();
			++count;
		}
		textObj.text = s;
	}
	
	/// <summary>
	/// Skips other clans and stops after ten matches, so it may scan the whole list; these lines
	/// use dashes where ShowAll uses commas.
	/// </summary>
	void ShowClan(Clan clan) {
		string s = string.Empty;
		int count = 0;
		for(int i = 0; i < memories.Count && count < 10; ++i) {
			if(memories[i].Clan == clan){
				if(count > 0){
					s += "\n";
				}
			
				s += memories[i].Name + " - " + memories[i].Glory + " - " + memories[i].TimeOfDeath.ToShortDateString();
				++count;
			}
		}
		textObj.text = s;
	}
}
