/*
 * Drives the last step of character creation by editing the creation manager's temporary character
 * (gender, name, start level, equipment reuse, perk choice) and mirroring each change into the
 * text meshes. Button handlers are attached in OnEnable and removed in OnDisable, so the screen
 * reacts only while it is enabled. Any activate button, and also the deactivate button, runs
 * Activate. Activate calls Init to refresh the texts, rebuild the perk list and reprice, then
 * decides which level buttons show. Level changes and Init both ask the creation manager to
 * recompute the price, and Update compares that price with the player's epic points every frame to
 * label the start button.
 */
using UnityEngine;
using System.Collections.Generic;

public class FinalizeCharacter : MonoBehaviour {
	
	public CharacterCreation creationManager;
	
	/// <summary>
	/// Upper bound for the start level; ChangeLevel clamps to 1..maxStartLevel whatever the
	/// player's own maxLevel is.
	/// </summary>
	public const int maxStartLevel = 5;
	public GenericButton[] activateButtons;
	public GenericButton deactivateButton;
	public GenericButton startGameButton;
	public GenericButton randomNameButton;
	public GenericButton genderButton;
	public GenericButton reuseEquipmentButton;
	public GameObject reuseEquipmentCheckmark;
	public NameChangeMenu nameMenu;
	public GenericButton levelAddButton;
	public GenericButton levelMinusButton;
	public GenericButton switchNameButton;
	public TextMesh nameMesh;
	public TextMesh levelTextObject;
	public MoveCameraFrontButton dummyStoreButton;
	string nameString;
	
	public Transform perkButtonsPos;
	public TextMesh descObject;
	public DragArea dragArea;
	
	/// <summary>
	/// Pool of perk buttons, built from the creation manager's prefab on the first InitPerklist
	/// call and reused on every later rebuild.
	/// </summary>
	ObjectRecycler buttonRecycler;
	List<PerkButton> perkButtons;
	/// <summary>
	/// Currently highlighted perk button; InitPerklist reads its id to restore the same perk after
	/// a rebuild.
	/// </summary>
	PerkButton selection;

	
	void OnEnable() {
		for(int i = 0; i < activateButtons.Length; ++i){
			activateButtons[i].OnButtonPress += new GenericButton.ButtonPressHandler(Activate);
		}
		if(deactivateButton){
			deactivateButton.OnButtonPress += new GenericButton.ButtonPressHandler(Activate);
		}
		if(startGameButton){
			startGameButton.OnButtonPress += new GenericButton.ButtonPressHandler(Finalize);
		}
		if(levelAddButton){
			levelAddButton.OnButtonPress += new GenericButton.ButtonPressHandler(ChangeLevel);
		}
		if(levelMinusButton){
			levelMinusButton.OnButtonPress += new GenericButton.ButtonPressHandler(ChangeLevel);
		}
		if(switchNameButton){
			switchNameButton.OnButtonPress += new GenericButton.ButtonPressHandler(SwitchName);
		}
		if(randomNameButton){
			randomNameButton.OnButtonPress += new GenericButton.ButtonPressHandler(RandomName);
		}
		if(reuseEquipmentButton){
			reuseEquipmentButton.OnButtonPress += new GenericButton.ButtonPressHandler(ToggleReuseEquipment);
		}
		// Subscribed without a null check, unlike the buttons above, so genderButton must be
		// assigned or OnEnable throws.
		genderButton.OnButtonPress += GenderButton_OnButtonPress;
		
	}
	
	void OnDisable() {
		for(int i = 0; i < activateButtons.Length; ++i){
			// A new delegate wrapping the same method on this instance compares equal to the one
			// added, so each line removes the earlier subscription.
			activateButtons[i].OnButtonPress -= new GenericButton.ButtonPressHandler(Activate);
		}
		if(deactivateButton){
			deactivateButton.OnButtonPress -= new GenericButton.ButtonPressHandler(Activate);
		}
		if(startGameButton){
			startGameButton.OnButtonPress -= new GenericButton.ButtonPressHandler(Finalize);
		}
		if(levelAddButton){
			levelAddButton.OnButtonPress -= new GenericButton.ButtonPressHandler(ChangeLevel);
		}
		if(levelMinusButton){
			levelMinusButton.OnButtonPress -= new GenericButton.ButtonPressHandler(ChangeLevel);
		}
		if(switchNameButton){
			switchNameButton.OnButtonPress -= new GenericButton.ButtonPressHandler(SwitchName);
		}
		if(randomNameButton){
			randomNameButton.OnButtonPress -= new GenericButton.ButtonPressHandler(RandomName);
		}
		if(reuseEquipmentButton){
			reuseEquipmentButton.OnButtonPress -= new GenericButton.ButtonPressHandler(ToggleReuseEquipment);
		}
		genderButton.OnButtonPress -= GenderButton_OnButtonPress;
	}
	
	
	void SwitchName(GenericButton button){
		nameMenu.characterName = creationManager.tempChar.name;
		nameMenu.nameObject.text = creationManager.tempChar.name;
	}
	
	/// <summary>
	/// Flips Male to Female and any other value to Male. It then replaces the name with the
	/// player's default for the religion and new gender, discarding any name set earlier.
	/// </summary>
	void GenderButton_OnButtonPress(GenericButton sender)
	{
		if(creationManager.tempChar.gender == Gender.Male){
			creationManager.tempChar.gender = Gender.Female;
		}
		else{
			creationManager.tempChar.gender = Gender.Male;
		}
		genderButton.GetComponentInChildren<TextMesh>().text = creationManager.tempChar.gender.ToString();
		
		creationManager.tempChar.name = Player.GetPlayerData().GetDefaultName(creationManager.tempChar.religion, creationManager.tempChar.gender);
		nameMesh.text = creationManager.tempChar.name;
		nameMenu.characterName = creationManager.tempChar.name;
		nameMenu.nameObject.text = creationManager.tempChar.name;
	}
	
	void RandomName(GenericButton sender)
	{
		creationManager.SetDefaultName(GenericOpponent.GetRandomName(creationManager.tempChar.religion, creationManager.tempChar.gender), creationManager.tempChar.gender);
	}
	
	void ToggleReuseEquipment(GenericButton sender)
	{
		creationManager.reuseEquipment = !creationManager.reuseEquipment;
		reuseEquipmentCheckmark.SetActive(creationManager.reuseEquipment);
	}
	
	/// <summary>
	/// Shared by every activate button and the deactivate button.
	/// </summary>
	void Activate(GenericButton button){
		Init();
		// At level 1 minus hides, and add shows only if the player's maxLevel is above 1. At
		// maxStartLevel or the player's maxLevel only minus shows; otherwise both show.
		if(creationManager.tempChar.level == 1 && Player.Instance.totalStats.maxLevel > 1){
			levelMinusButton.gameObject.SetActive(false);
			levelAddButton.gameObject.SetActive(true);
		}
		else if(creationManager.tempChar.level == 1 && Player.Instance.totalStats.maxLevel <= 1){
			levelMinusButton.gameObject.SetActive(false);
			levelAddButton.gameObject.SetActive(false);
		}
		else if(creationManager.tempChar.level == maxStartLevel || creationManager.tempChar.level == Player.Instance.totalStats.maxLevel){
			levelMinusButton.gameObject.SetActive(true);
			levelAddButton.gameObject.SetActive(false);
		}
		else {
			levelMinusButton.gameObject.SetActive(true);
			levelAddButton.gameObject.SetActive(true);
		}
		
		// The reuse option appears only if the current character has a selected item other than
		// the basic sword and basic shield. The blond ponytail also counts, but only for female
		// characters. With no current character the option stays hidden.
		bool showReuseEquipment = false;
		if(Player.GetCharacterData() != null){
			foreach(string equipment in Player.GetCharacterData().selectedEquipment){
				if(equipment != "basicsword" && equipment != "basicshield" && (Player.GetCharacterData().gender == Gender.Female || equipment != "hair_ponytail_blond")){
					showReuseEquipment = true;
					break;
				}
			}
		}
		reuseEquipmentButton.gameObject.SetActive(showReuseEquipment);
		reuseEquipmentCheckmark.SetActive(creationManager.reuseEquipment);
	}
	
	/// <summary>
	/// Example: level 4 with maxLevel 10 and add pressed; the level becomes 5, the clamp keeps it,
	/// and since it equals maxStartLevel add hides and minus shows.
	/// </summary>
	void ChangeLevel(GenericButton button){
		if(button == levelAddButton){
			++creationManager.tempChar.level;
		}
		else if(button == levelMinusButton){
			--creationManager.tempChar.level;
		}
		
		// The clamp ignores the player's maxLevel; reaching that level only hides the add button.
		creationManager.tempChar.level = Mathf.Clamp(creationManager.tempChar.level, 1, maxStartLevel);
		if(creationManager.tempChar.level == 1 && Player.Instance.totalStats.maxLevel > 1){
			levelMinusButton.gameObject.SetActive(false);
			levelAddButton.gameObject.SetActive(true);
		}
		else if(creationManager.tempChar.level == 1 && Player.Instance.totalStats.maxLevel <= 1){
			levelMinusButton.gameObject.SetActive(false);
			levelAddButton.gameObject.SetActive(false);
		}
		else if(creationManager.tempChar.level == maxStartLevel || creationManager.tempChar.level == Player.Instance.totalStats.maxLevel){
			levelMinusButton.gameObject.SetActive(true);
			levelAddButton.gameObject.SetActive(false);
		}
		else { 
			levelMinusButton.gameObject.SetActive(true);
			levelAddButton.gameObject.SetActive(true);
		}
		
		creationManager.SetCharacterPrice();
		
		levelTextObject.text = "Level " + creationManager.tempChar.level;
	}
	
	/// <summary>
	/// When points fall short of the price, the press opens the store through the dummy store
	/// button's handler instead.
	/// </summary>
	void Finalize(GenericButton button){
		if(Player.GetPlayerData().epicPoints < creationManager.epicPrice){
			dummyStoreButton.SendMessage("OnMouseUpAsButtonCustom");
			return;
		}
	}
	
	public void Init(){
		levelTextObject.text = "Level " + creationManager.tempChar.level;
		nameMesh.text = creationManager.tempChar.name;
		genderButton.GetComponentInChildren<TextMesh>().text = creationManager.tempChar.gender.ToString();
		InitPerklist();
		creationManager.SetCharacterPrice();
	}
	
	public void SetDefaultName () {
		nameMesh.text = Player.GetPlayerData().GetDefaultName(creationManager.tempChar.religion, creationManager.tempChar.gender);
	}
	
	/// <summary>
	/// Relabels the start button every frame, so it follows changes to points or price without an
	/// explicit refresh.
	/// </summary>
	void Update() {
		if(creationManager != null && Player.GetPlayerData() != null) {
			if(Player.GetPlayerData().epicPoints < creationManager.epicPrice){
				startGameButton.GetComponentInChildren<TextMesh>().text = "Get More €";
			}
			else{
				startGameButton.GetComponentInChildren<TextMesh>().text = "Start Game";
			}
		}
	}
	
	/// <summary>
	/// Rebuilds the perk buttons from tempChar.perks and keeps the selection by perk id, falling
	/// back to the first perk when the old id is no longer listed.
	/// </summary>
	public void InitPerklist(){
		if(buttonRecycler == null) {
			buttonRecycler = new ObjectRecycler(creationManager.perkButtonPrefab.gameObject, 10);
		}
		string selectedId = string.Empty;
		if(selection != null){
			selectedId = selection.id;
		}
		selection = null;
		if(perkButtons == null) {
			perkButtons = new List<PerkButton>(creationManager.tempChar.perks.Count);
		}else{
			// Old buttons are unsubscribed and unselected before returning to the pool, so a
			// reused button carries no stale handler or highlight.
			for(int i = 0; i < perkButtons.Count; ++i) {
				perkButtons[i].OnButtonPress -= new GenericButton.ButtonPressHandler(SetPerk);
				if(perkButtons[i].isSelected){
					perkButtons[i].UnSelect();
				}
				buttonRecycler.FreeObject(perkButtons[i].gameObject);
			}
		}
		
		perkButtons.Clear();
		
		PerkButton pb;
		for(int i = 0; i < creationManager.tempChar.perks.Count; ++i) {
			pb = buttonRecycler.NextFree().GetComponent<PerkButton>();
			perkButtons.Add(pb);

			pb.transform.parent = perkButtonsPos;
			// Buttons stack one local unit lower per index under perkButtonsPos.
			pb.transform.localPosition = -Vector3.up * i;
			pb.transform.localRotation = Quaternion.identity;
			pb.Init(creationManager.tempChar.perks[i]);
			pb.OnButtonPress += new GenericButton.ButtonPressHandler(SetPerk);
			if(creationManager.tempChar.perks[i] == selectedId){
				SetPerk(pb);
			}
		}
		if(selection == null){
			SetPerk(perkButtons[0]);
		}
		if (dragArea.gameObject.activeInHierarchy) {
			// Example: 9 perks give a drag range of 3 and a follow offset of 0.4; 4 perks give the
			// 0.5 minimum range and an offset of 0.15.
			dragArea.Init(creationManager.tempChar.perks.Count, Mathf.Max(0.5f, creationManager.tempChar.perks.Count - 6));
			perkButtonsPos.GetComponent<FollowTarget>().offset.y = 0.05f*(creationManager.tempChar.perks.Count-1);
                    }
	}
	
	/// <summary>
	/// Keeps one button selected at a time and shows the perk's description for tempChar above its
	/// effect text, passing 40 and 39 to FormatString.
	/// </summary>
	private void SetPerk(GenericButton button){
		if(selection){
			selection.UnSelect();
		}
		selection = (PerkButton)button;
		selection.Select();
		descObject.text = 
			CharacterCreation.FormatString(Perk.Get(selection.id).GetDescription(creationManager.tempChar), 40) +
			"\n\n " + CharacterCreation.FormatString(Perk.GetEffectText(selection.id), 39);
	}
}
