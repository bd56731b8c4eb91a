using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class Customization : MonoBehaviour {
	public Texture skinsIcon;
	public Texture[] categoryIcons = new Texture[10];
	public Warrior character;
	
	public Transform weaponPos;
	public Transform shieldPos;	
	public Transform highlightPosWeapon;
	public Transform highlightPosShield;
	public Transform highlightPosBracelet;
	public Transform highlightPosNecklace;
	public Transform highlightPosBeard;
	public Transform highlightPosHeadgear;
	
	public GameObject tempObject;
	
	public Transform camPosMain;
	public Transform camPosHead;
	
	public Texture black;
	public Texture wealthBg;
	
	public Camera customizationCamera;
	Camera previousCamera;
	
	public State currentState = State.Main;
	
	public bool isActive = false;
	
	public Equipment.Slot currentCategory;
	
	private float rotateSpeedMouse = 0.01f;
	private float rotateSpeedTouch = 0.02f;
	private float previousTouchX = 0;
	
	public List<State> menuStack;

	public List<EquipmentContainer> availableWeapons {
		get;
		private set;
	}
	public List<EquipmentContainer> availableShields {
		get;
		private set;
	}
	public List<EquipmentContainer> availableHats {
		get;
		private set;
	}
	public List<EquipmentContainer> availableBeards {
		get;
		private set;
	}
	public List<EquipmentContainer> availableNecklaces {
		get;
		private set;
	}
	public List<EquipmentContainer> availableBracelets {
		get;
		private set;
	}
	public List<SkinContainer> availableSkins {
		get;
		private set;
	}

	public static Customization Instace
	{
		get;
		private set;
	}
		
	[HideInInspector] public EquipmentContainer currentPreviewEquipment;
	[HideInInspector] public SkinContainer currentPreviewSkin;
	
	Rect backButtonPos;
	float buttonHeight;
	string eqButtonStyle = "storeDoubleLineButton";
	
	Vector2 descScroll;
	Vector3 lastMousePos;
	Rect swipeArea;
	Rect messageBox;
	Rect messagePos;
	Rect titlePos;
	Rect statusPos;
	Rect actionButtonPos;
	string message = string.Empty;
	float iconSize;
	
	void Awake()
	{
		Instace = this;
	}
	
	void Log(string text) {
		if (Debug.isDebugBuild) {
			Debug.Log(text);
		}
	}
	
	public void Activate() {
		
		
		previousCamera = Camera.main;
		previousCamera.gameObject.SetActive(false);
		gameObject.SetActive (true);
		Game.Instance.State = Gamestate.Uninteractive;
		isActive = true;
		enabled = true;
		menuStack = new List<State>();
		Log("Customization opened");
		
		if (availableHats == null) {
			MakeLists();
		}
		
		swipeArea = new Rect(Screen.width - Screen.height*0.6f,Screen.height*0.2f,Screen.height*0.6f, Screen.height*0.6f);
		
		buttonHeight = Screen.height * 0.1f;
		
		backButtonPos = new Rect(Screen.width - Screen.height * 0.36f, Screen.height * 0.91f, Screen.height * 0.36f, Screen.height * 0.09f);
		
		messageBox = new Rect(Screen.width - Screen.height * 0.7f, Screen.height * 0.16f, Screen.height * 0.68f, Screen.height * 0.17f);
		
		messagePos = new Rect(
			messageBox.x + Screen.height * 0.02f,
			messageBox.y + Screen.height * 0.02f,
			messageBox.width - Screen.height * 0.04f,
			messageBox.height - Screen.height * 0.04f
		);
		
		titlePos = new Rect(0,Screen.height*0.02f,Screen.height*0.64f,Screen.height*0.06f);
		
		statusPos = new Rect(
			Screen.width - Screen.height * 0.72f,
			Screen.height * 0.85f,
			Screen.height * 0.36f,
			Screen.height * 0.06f
		);
		
		actionButtonPos = new Rect(
			Screen.width - Screen.height * 0.72f,
			Screen.height * 0.91f,
			Screen.height * 0.36f,
			Screen.height * 0.09f
		);
		
		iconSize = Screen.height * 0.16666666f;
		
		string facebookText = "customizescreen";
		var facebookParameters = new Dictionary<string, string>()
		{
			{"totalglory" , Player.Instance.totalStats.totalGlory.ToString()},
			{"characterlevel" , Player.GetCharacterData().level.ToString()},
		};
		GameStats.Log(facebookText, facebookParameters, true);
		
		InitCharacter();
	}
	
	void InitCharacter()
	{
		character.characterData = Player.GetCharacterData();
		character.InitEquipment(false);
		character.weapon.transform.parent = null;
		character.shield.transform.parent = null;
		
		character.weapon.transform.position = weaponPos.position;
		character.weapon.transform.rotation = weaponPos.rotation;
		
		if (character.weapon.weaponClass == WeaponClass.Axe || character.weapon.weaponClass == WeaponClass.Spear || character.weapon.weaponClass == WeaponClass.Mace) {
			RotateObjectBottomUp(character.weapon.transform);
		}
		
		character.shield.transform.position = shieldPos.position;
		character.shield.transform.rotation = shieldPos.rotation;
		
		character.mainRenderer.material = CharacterSkinManager.GetMaterial(Player.GetCharacterData().texture);
	}
	
	void RotateObjectBottomUp(Transform target) {
		target.Rotate(Vector3.right, 180);
	}
	
	public void Close() {
		
		string facebookText = "customizescreen";
		var facebookParameters = new Dictionary<string, string>()
		{
			{"totalglory" , Player.Instance.totalStats.totalGlory.ToString()},
			{"characterlevel" , Player.GetCharacterData().level.ToString()},
		};
		GameStats.EndTimedEvent(facebookText, facebookParameters);
		
		Invoke("Close2",0.05f);
	}
	
	public void Close2() 
	{
		enabled = false;
		previousCamera.gameObject.SetActive(true);
		isActive = false;
		gameObject.SetActive(false);
		Game.Instance.State = Gamestate.Play;
		Player.Save(true);
	}
	
	void Update() {
		
		if (Input.touchCount > 0) {
			if (swipeArea.Contains(Input.touches[0].position)) {
				character.transform.Rotate(character.mainRenderer.transform.up, -Input.touches[0].deltaPosition.x*rotateSpeedTouch);
			}
		} else {
			
			if (Input.GetMouseButton(0)) {
				if (Input.GetMouseButtonDown(0)) {
					previousTouchX = Input.mousePosition.x;
				}
				
				if (swipeArea.Contains(Input.mousePosition)) {
					character.transform.Rotate(character.mainRenderer.transform.up, -(Input.mousePosition.x-previousTouchX)*rotateSpeedMouse);
				}
				
				previousTouchX = Input.mousePosition.x;
			}
		}
	}
	
	void OnGUI() {
		if (enabled && isActive && !Store.Instance.isOpen) {
			
			ScreenManager.SetGUISkin();
			
			GUI.DrawTexture(new Rect(Screen.width - Screen.height*0.42f,Screen.height*0.02f, Screen.height*0.4f, Screen.height*0.08f), wealthBg);
			GUI.Label(new Rect(Screen.width - Screen.height*0.42f,Screen.height*0.02f, Screen.height*0.4f, Screen.height*0.08f), WealthDisplay.GetTextStoreMode(), "smaller");
			if (GUI.Button(new Rect(Screen.width - Screen.height*0.42f,Screen.height*0.1f, Screen.height*0.4f, Screen.height*0.05f), "Get More", "button8x1white")) {
				Store.Open("customize");
			}
			
			if (message != null && message != string.Empty) {
				if (menuStack.Count > 0 && menuStack[0] != State.Main) {
					GUI.DrawTexture(messageBox, wealthBg);
				}
				GUI.Label(messagePos, message, "smaller");
			}
				
			if (menuStack.Count == 0) {
				DrawMain();
			} else if(menuStack[menuStack.Count-1] == State.Category) {
				DrawCategory();
			} else if(menuStack[menuStack.Count-1] == State.GetSilver) {
				DrawGetSilver();
			} else if(menuStack[menuStack.Count-1] == State.Preview) {
				DrawPreview();
			} else if(menuStack[menuStack.Count-1] == State.Skins) {
				DrawSkins();
			} else if(menuStack[menuStack.Count-1] == State.PreviewSkin) {
				DrawPreviewSkin();
			}
			
		}
		
		lastMousePos = Input.mousePosition;
	}
	
	void GoTo(State nextState) {
		
		ClearMessage();
		Log("Moving to state "+nextState + " category "+currentCategory);
		
		if (nextState == State.Category) {
			if (currentCategory == Equipment.Slot.Beard || currentCategory == Equipment.Slot.Hat || currentCategory == Equipment.Slot.Chest) {
				iTween.MoveTo(customizationCamera.gameObject, iTween.Hash("position",camPosHead.position,"time",1));
				iTween.RotateTo(customizationCamera.gameObject, iTween.Hash("rotation",camPosHead.eulerAngles,"time",1));				
			}
		}
		
		if (nextState == State.Main) {
			menuStack.Clear();
		} else {
			menuStack.Add(nextState);
		}		
		
	}
	
	void Back() {		
		Log("Moving to back");
		
		descScroll = Vector2.zero;
		
		if (customizationCamera.GetComponent<iTweenEvent>() != null) {
			iTween.Stop(customizationCamera.gameObject);
		}
		
		if (Vector3.Distance(customizationCamera.transform.position,camPosMain.position) > 0.2f) {
			iTween.MoveTo(customizationCamera.gameObject, iTween.Hash("position",camPosMain.position,"time",1));
			iTween.RotateTo(customizationCamera.gameObject, iTween.Hash("rotation",camPosMain.eulerAngles,"time",1));
		} else {
			//instant moving
			customizationCamera.transform.position = camPosMain.position;
			customizationCamera.transform.rotation = camPosMain.rotation;
		}
		

		
		ClearMessage();
		
		if (currentPreviewEquipment != null) {			
			RemovePreviewItem();
		}
		
		if (menuStack.Count > 0) {
			menuStack.RemoveAt(menuStack.Count-1);
		}
	}
	
	void DrawMain() {
		
		GUI.Label(titlePos, "Your bought equipment\nare free for your next characters", "title");
		
		if (GUI.Button(new Rect(iconSize*0.5f,iconSize,iconSize,iconSize), categoryIcons[0], "centered")) {
			currentCategory = Equipment.Slot.WeaponHand;
			GoTo(State.Category);
		}
		if (GUI.Button(new Rect(iconSize*1.75f,iconSize,iconSize,iconSize), categoryIcons[1], "centered")) {
			currentCategory = Equipment.Slot.ShieldHand;
			GoTo(State.Category);
		}
		if (GUI.Button(new Rect(iconSize*0.5f,iconSize*2.25f,iconSize,iconSize), categoryIcons[3], "centered")) {
			currentCategory = Equipment.Slot.Beard;
			GoTo(State.Category);
		}
		if (GUI.Button(new Rect(iconSize*1.75f,iconSize*2.25f,iconSize,iconSize), categoryIcons[2], "centered")) {
			currentCategory = Equipment.Slot.Hat;
			GoTo(State.Category);
		}
		
		if (GUI.Button(new Rect(iconSize*0.5f,iconSize*3.5f,iconSize,iconSize), categoryIcons[6], "centered")) {
			currentCategory = Equipment.Slot.Chest;
			GoTo(State.Category);
		}
		if (GUI.Button(new Rect(iconSize*1.75f,iconSize*3.5f,iconSize,iconSize), categoryIcons[7], "centered")) {
			currentCategory = Equipment.Slot.Wrist;
			GoTo(State.Category);
		}
		
		if (GUI.Button(new Rect(iconSize*0.5f,iconSize*4.75f,iconSize,iconSize), skinsIcon, "centered")) {
			GoTo(State.Skins);
		}
		
		if (GUI.Button(backButtonPos, "Exit")) {
			Close();
		}
	}
	
	void DrawCategory() {
		
		List<EquipmentContainer> showList = null;
		string title = string.Empty;
		if (currentCategory == Equipment.Slot.Beard) {
			title = "Beards";
			showList = availableBeards;
		} else if (currentCategory == Equipment.Slot.Chest) {
			title = "Necklaces";
			showList = availableNecklaces;
		} else if (currentCategory == Equipment.Slot.Hat) {
			title = "Hats, Helmets and Hair";
			showList = availableHats;
		} else if (currentCategory == Equipment.Slot.ShieldHand) {
			title = "Shields";
			showList = availableShields;
		} else if (currentCategory == Equipment.Slot.WeaponHand) {
			title = "Weapons";
			showList = availableWeapons;
		} else if (currentCategory == Equipment.Slot.Wrist) {
			title = "Bracelets";
			showList = availableBracelets;
		}
		
		if (showList == null) {
			Back();
			return;
		}
		
		GUI.Label(new Rect(0,0,Screen.height*0.4f,Screen.height*0.06f), title, "title");
		
		
		Rect scrollArea = new Rect(Screen.width * 0.01f, buttonHeight,buttonHeight*8, Screen.height - buttonHeight*1.5f);
		
		
		descScroll = ScreenManager.GetScrollPos(descScroll, scrollArea, lastMousePos, buttonHeight *showList.Count +0);
		
		GUI.BeginScrollView(scrollArea, descScroll, new Rect(
			0,0,scrollArea.width, buttonHeight *showList.Count +0));
		
		string btnText = string.Empty;
		string btnCost = string.Empty;
		for (int i = 0; i < showList.Count; i++) {
			
			if ((i-1) * buttonHeight > descScroll.y+scrollArea.height) {
				continue;
			}
			if ((i+1) * buttonHeight < descScroll.y) {
				continue;
			}
			
			bool owned = Player.GetCharacterData().equipment.Contains(showList[i].id);
			bool equipped = Player.GetCharacterData().selectedEquipment.Contains(showList[i].id);
			
			if (equipped) {
				btnCost = "- Equipped";	
			} else if (owned) {
				btnCost = "- Owned";
			} else if (showList[i].costEpic <= 0 && showList[i].costSilver <= 0) {
				btnCost = "- Free";
			} else {
				if (showList[i].costEpic > 0) {
					btnCost = "€" + showList[i].costEpic + " ";
				}
				if (showList[i].costSilver > 0) {
					btnCost = "$" + showList[i].costSilver;
				}
			}
			
			
			if (currentPreviewEquipment == showList[i]) {
				GUI.color = ScreenManager.brown;
			} else if (owned || equipped) {
				GUI.contentColor = ScreenManager.brown;
			}			

			btnText = showList[i].data.name + " " + btnCost;
			
			if (showList[i].data.effectType != Perk.EffectType.None) {
				btnText += "\n " + Perk.GetEffectText(showList[i].data);
			}

			if (GUI.Button(new Rect(0,buttonHeight*i, buttonHeight*8, buttonHeight), btnText, eqButtonStyle)) {
				EquipmentContainer pressed = currentPreviewEquipment;
				RemovePreviewItem();
				
				if (pressed == showList[i]) {
					currentPreviewEquipment = null;
				} else {
					currentPreviewEquipment = showList[i];
				
					ShowPreviewItem();
				}
				
			}
			GUI.color = Color.white;
			GUI.contentColor = Color.white;
		}
		
		GUI.EndScrollView();
		
		if (currentPreviewEquipment != null) {
			DrawPreview();
		}
		
		if (GUI.Button(backButtonPos, "Back")) {
			Back();
		}	
	}
	
	void DrawPreview() {
		bool owned = Player.GetCharacterData().equipment.Contains(currentPreviewEquipment.id);
		bool equipped = Player.GetCharacterData().selectedEquipment.Contains(currentPreviewEquipment.id);
		
		GUI.DrawTexture(statusPos, wealthBg);
		if (equipped) {
			GUI.Label(statusPos, "Equipped", "centered");
		} else if (owned) {
			GUI.Label(statusPos, "Owned", "centered");
		} else if (currentPreviewEquipment.costSilver > 0 || currentPreviewEquipment.costEpic > 0) {
			string costText = string.Empty;
			if (currentPreviewEquipment.costSilver > 0) {
				costText += "$" + currentPreviewEquipment.costSilver;
			}
			if (currentPreviewEquipment.costSilver > 0 && currentPreviewEquipment.costEpic > 0) {
				costText += " ";
			}
			if (currentPreviewEquipment.costEpic > 0) {
				costText += "€" + currentPreviewEquipment.costEpic + " Epic Points";
			}
			GUI.Label(statusPos, costText, "centered");
		} else {
			GUI.Label(statusPos, "Free", "centered");
		}
		
		
		if (!equipped && (owned || (currentPreviewEquipment.costSilver <= 0 && currentPreviewEquipment.costEpic <= 0))) {
			if (GUI.Button(new Rect(actionButtonPos), "Equip")) {
				
				//GameStats
				if (!owned) {					
					string facebookText = "buy_equipment";
					var facebookParameters = new Dictionary<string, string>()
					{
						{"equipment_id" , currentPreviewEquipment.id},
						{"equipment_category" , currentPreviewEquipment.data.category.ToString()},
						{"equipment_costsilver" , currentPreviewEquipment.costSilver.ToString()},
						{"equipment_costepic" , currentPreviewEquipment.costEpic.ToString()},				
					};
					GameStats.Log(facebookText, facebookParameters, false);
				}
				
				ClearMessage();
				Equip();
			}	
		} else if (!owned && (currentPreviewEquipment.costSilver > 0 || currentPreviewEquipment.costEpic > 0)) {
			if (Player.GetPlayerData().epicPoints >= currentPreviewEquipment.costEpic && Player.GetCareerData().money >= currentPreviewEquipment.costSilver) {
				if (GUI.Button(actionButtonPos, currentPreviewEquipment.costEpic > 0 ? "Buy with €" : "Buy")) {
					ClearMessage();
					if (Buy(currentPreviewEquipment))
					{
						string facebookText = "buy_equipment";
						var facebookParameters = new Dictionary<string, string>()
						{
							{"equipment_id" , currentPreviewEquipment.id},
							{"equipment_category" , currentPreviewEquipment.data.category.ToString()},
							{"equipment_costsilver" , currentPreviewEquipment.costSilver.ToString()},
							{"equipment_costepic" , currentPreviewEquipment.costEpic.ToString()},				
						};
						GameStats.Log(facebookText, facebookParameters, false);
						Equip();	
					}				
				}	
			} else {
				if (GUI.Button(actionButtonPos, "Get More $/€")) {
					ClearMessage();
					Store.Open(StoreInstanceManager.Page.EpicPoints, "customize");
				}
			}
		} else if (equipped) {
			if (currentCategory != Equipment.Slot.ShieldHand && currentCategory != Equipment.Slot.WeaponHand) {
				if (GUI.Button(new Rect(actionButtonPos), "Remove")) {
					ClearMessage();
					Unequip(currentCategory);
				}
			}
		}
	}
	
	bool Buy(int epicCost, int moneyCost)
	{
		bool bought = true;
		if (epicCost > 0) {
			bought = Player.PayEpic(epicCost);
		}
		if (bought && moneyCost > 0) {
			bought = Player.PaySilver(moneyCost);
		}
		if (bought) {
			if (epicCost > 0) {
				GameStats.Log("use_epic", new Dictionary<string, string>(){
					{"amount", epicCost.ToString()},
					{"context", "customize"},
				}, false);
			}
			if (moneyCost > 0) {
				GameStats.Log("use_silver", new Dictionary<string, string>(){
					{"amount", moneyCost.ToString()},
					{"context", "customize"},
				}, false);
			}
			Player.Save(true);
		}
		return bought;
	}
	
	
	
	bool Buy(EquipmentContainer eq) {
		if (Buy(eq.costEpic, eq.costSilver)) {
			if (eq.equipment.slot == Equipment.Slot.Beard) {
                SocialManager.ReportAchievement(SocialManager.Achievement.SantaClaus, 100.0);
            }
            
			Player.GetCharacterData().equipment.Add(eq.id);
			if (eq.data != null) {
				SetMessage(eq.data.name + " bought");
			}
			EquipmentPersistentData.Unlock(eq.id);
			Player.Save(true);
			
			return true;
		}
		
		if (eq.data != null && Player.GetPlayerData().epicPoints < eq.costEpic) {
			SetMessage("Not enough epic points for " + eq.data.name + " ");
		}
		
		if (eq.data != null && Player.GetCareerData().money < eq.costSilver) {
			SetMessage("Not enough silver for " + eq.data.name + " ");
		}
		
		return false;
	}
	
	void Equip() {		
		Unequip(currentPreviewEquipment.equipment.slot);
		
		if (!character.characterData.selectedEquipment.Contains(currentPreviewEquipment.id)) {
			character.characterData.selectedEquipment.Add(currentPreviewEquipment.id);
		}
		if (!character.characterData.equipment.Contains(currentPreviewEquipment.id)) {
			character.characterData.equipment.Add(currentPreviewEquipment.id);
		}
		
		GameObject newEq = Instantiate(currentPreviewEquipment.prefab) as GameObject;
		if (newEq == null) {
			if (Debug.isDebugBuild) {
				Debug.LogError("No equipment prefab for "+currentPreviewEquipment.id);
			}
			return;
		}
		Equipment newEqC = newEq.GetComponent<Equipment>();
		if (newEqC == null) {
			if (Debug.isDebugBuild) {
				Debug.LogError("No equipment component in "+currentPreviewEquipment.id);
			}
			return;
		}
		
		if (currentPreviewEquipment.data != null) {
			SetMessage(currentPreviewEquipment.data.name + " equipped");
		}

		Destroy(tempObject);
		character.SetEquipment(newEqC, true, true);
		PlayerController.Instance.combatController.SetEquipment(Instantiate(newEq).GetComponent<Equipment>(), true);
		
		if (newEqC.slot == Equipment.Slot.WeaponHand) {
			newEq.transform.parent = null;
			
			newEq.transform.position = weaponPos.position;
			newEq.transform.rotation = weaponPos.rotation;
			
			Weapon asd = newEq.GetComponent<Weapon>();
			if (asd != null) {
				if (asd.weaponClass == WeaponClass.Axe || asd.weaponClass == WeaponClass.Spear || asd.weaponClass == WeaponClass.Mace) {
					RotateObjectBottomUp(newEq.transform);
				}
			}
		} else if (newEqC.slot == Equipment.Slot.ShieldHand) {
			newEq.transform.position = shieldPos.position;
			newEq.transform.rotation = shieldPos.rotation;
			newEq.transform.parent = null;
            PlayerController.Instance.SetHomeShield();
		}
		
		Player.GetCharacterData().SetEquipmentPerks();
		Log ("Player has equipped "+currentPreviewEquipment.id + ", shield is now "+PlayerController.Instance.combatController.shield.name);
	}
	
	void Unequip(Equipment.Slot slot) {
		Equipment old = character.GetEquipment(slot);
		if (old) {
			if (old.GetPerk() != null) {
				SetMessage(old.GetPerk().name + " unequipped");
			}
			
			Log("Unequipping "+old.id);
			
			character.characterData.selectedEquipment.Remove(old.id);			

			character.RemoveEquipment(slot);
			Destroy(old.gameObject);
		}
		
		old = PlayerController.Instance.combatController.GetEquipment(slot);
		if (old) {
			Log("Unequipping "+old.id);
			PlayerController.Instance.combatController.characterData.selectedEquipment.Remove(old.id);	
			PlayerController.Instance.combatController.RemoveEquipment(slot);
			Destroy(old.gameObject);
			
			Player.GetCharacterData().SetEquipmentPerks();
		}
		
	}
	
	void ShowPreviewItem() {
		Equipment old = character.GetEquipment(currentPreviewEquipment.equipment.slot);
		Log ("Showing "+currentPreviewEquipment.id);
		if (old && currentPreviewEquipment.id == old.id) {
			old.gameObject.SetActive(true);
			return;
		}
		
		old = character.GetEquipment(currentPreviewEquipment.equipment.slot);
		if (old) {
			old.gameObject.SetActive(false);
		}
		
		if (tempObject) {
			Destroy(tempObject);
		}
		
		Transform highLightPos = highlightPosHeadgear;
		if (currentPreviewEquipment.equipment.slot == Equipment.Slot.ShieldHand) {
			highLightPos = highlightPosShield;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Wrist) {
			highLightPos = highlightPosBracelet;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.WeaponHand) {
			highLightPos = highlightPosWeapon;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Beard) {
			highLightPos = highlightPosBeard;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Chest) {
			highLightPos = highlightPosNecklace;
		}
		
		
		tempObject = Instantiate(currentPreviewEquipment.prefab) as GameObject;
		tempObject.transform.position = highLightPos.position;
		tempObject.transform.rotation = highLightPos.rotation;
		
		Weapon tempWeapon = tempObject.GetComponent<Weapon>();
		if (tempWeapon != null) {
			if (tempWeapon.weaponClass == WeaponClass.Axe || tempWeapon.weaponClass == WeaponClass.Spear || tempWeapon.weaponClass == WeaponClass.Mace) {
				RotateObjectBottomUp(tempObject.transform);
			}
		}
		
		Transform characterPos = highLightPos;
		if (currentPreviewEquipment.equipment.slot == Equipment.Slot.WeaponHand) {
			characterPos = weaponPos;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.ShieldHand) {
			characterPos = shieldPos;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Beard) {
			characterPos = character.beardPos;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Chest) {
			characterPos = character.chestPos;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Hat) {
			characterPos = character.headGearPos;
		} else if (currentPreviewEquipment.equipment.slot == Equipment.Slot.Wrist) {
			characterPos = character.rightHandPos;
		}
		
		if (tempWeapon != null) {
			if (tempWeapon.weaponClass == WeaponClass.Axe || tempWeapon.weaponClass == WeaponClass.Spear || tempWeapon.weaponClass == WeaponClass.Mace) {
				StartCoroutine(MoveToPositionBottomUp(tempObject, characterPos));
			} else {
				StartCoroutine(MoveToPosition(tempObject, characterPos));
			}
		} else {
			StartCoroutine(MoveToPosition(tempObject, characterPos));
		}
	}
	
	IEnumerator MoveToPosition(GameObject go, Transform pos) {
		yield return new WaitForSeconds(0.5f);
		if (go != null && go == tempObject) {
			go.transform.parent = pos;
			iTween.MoveTo(go, iTween.Hash("position",Vector3.zero,"time",2,"islocal",true));
			iTween.RotateTo(go, iTween.Hash("rotation",Vector3.zero,"time",2,"islocal",true));
		}
	}
	
	IEnumerator MoveToPositionBottomUp(GameObject go, Transform pos) {
		yield return new WaitForSeconds(0.5f);
		if (go != null && go == tempObject) {
			go.transform.parent = pos;
			iTween.MoveTo(go, iTween.Hash("position",Vector3.zero,"time",2,"islocal",true));
			iTween.RotateTo(go, iTween.Hash("rotation",Vector3.right*180,"time",2,"islocal",true));
		}
	}
	
	void RemovePreviewItem() {
		if (currentPreviewEquipment != null) {
			Equipment old = character.GetEquipment(currentPreviewEquipment.equipment.slot);
			if (old) {
				old.gameObject.SetActive(true);
			}	
		}
		
		
		currentPreviewEquipment = null;
		
		
		if (tempObject) {
			Destroy(tempObject);
		}
	}
	
	void DrawSkins() {
		
		GUI.Label(titlePos, "Character Skin", "title");
		
		Rect scrollArea = new Rect(0, buttonHeight, buttonHeight*6+20, Screen.height - buttonHeight*1.5f);
		
		descScroll = ScreenManager.GetScrollPos(descScroll, scrollArea, lastMousePos, buttonHeight *(availableSkins.Count+1));
		
		int count = 0;
		GUI.BeginScrollView(scrollArea, descScroll, new Rect(
			0,0,scrollArea.width, buttonHeight *(availableSkins.Count+1)));
		for (int i = 0; i < availableSkins.Count; i++) {			
			
			if (availableSkins[i].data.model != null && availableSkins[i].data.model != string.Empty && availableSkins[i].data.model != Player.GetCharacterData().model) {
				continue;
			}
			count++;
			
			bool owned = Player.GetCharacterData().availableSkins.Contains(availableSkins[i].id);
			bool equipped = Player.GetCharacterData().texture == availableSkins[i].id;
			string costText = availableSkins[i].data.name;
			if (equipped) {
				costText += "\nEquipped";
			} else if (owned) {
				costText += "\nOwned";
			} else if (availableSkins[i].costEpic > 0 || availableSkins[i].costSilver > 0) {
				costText += "\n";
				if (availableSkins[i].costEpic > 0) {
					costText += "€" + availableSkins[i].costEpic;
				}
				if (availableSkins[i].costEpic > 0 && availableSkins[i].costSilver > 0) {
					costText += " ";
				}
				if (availableSkins[i].costSilver > 0) {
					costText += "$" + availableSkins[i].costSilver;
				}
			}
			
			if (currentPreviewSkin == availableSkins[i]) {
				GUI.color = ScreenManager.brown;
			} else if (owned || equipped){
				GUI.contentColor = ScreenManager.brown;
			}
			
			if (GUI.Button(new Rect(0,buttonHeight*count, buttonHeight*6, buttonHeight), costText, eqButtonStyle)) {
				if (currentPreviewSkin != availableSkins[i]) {
					currentPreviewSkin = availableSkins[i];
					ShowPreviewSkin();
				} else {
					currentPreviewSkin = null;
					RevertSkin();
				}
				
			}
			GUI.contentColor = ScreenManager.white;
			GUI.color = Color.white;
		}
		
		GUI.EndScrollView();
		
		if (currentPreviewSkin != null) {
			DrawPreviewSkin();
		}
		
		if (GUI.Button(backButtonPos, "Back")) {
			character.mainRenderer.material = CharacterSkinManager.GetMaterial(Player.GetCharacterData().texture);
			Back();
		}
		
	}	
	
	void ShowPreviewSkin() {
		character.mainRenderer.material = currentPreviewSkin.data.GetMaterial();
	}
	
	void DrawPreviewSkin() {
		
		
		bool owned = Player.GetCharacterData().availableSkins.Contains(currentPreviewSkin.id);
		bool equipped = Player.GetCharacterData().texture == currentPreviewSkin.id;
		
		GUI.DrawTexture(statusPos, wealthBg);
		
		if (equipped) {
			GUI.Label(new Rect(statusPos), "Equipped", "centered");
		} else if (owned) {
			GUI.Label(new Rect(statusPos), "Owned", "centered");
		} else if (currentPreviewSkin.costEpic > 0 || currentPreviewSkin.costSilver > 0) {
			string costText = string.Empty;
			if (currentPreviewSkin.costEpic > 0) {
				costText += "€" + currentPreviewSkin.costEpic;
			}
			if (currentPreviewSkin.costEpic > 0 && currentPreviewSkin.costSilver > 0) {
				costText += " ";
			}
			if (currentPreviewSkin.costSilver > 0) {
				costText += "$" + currentPreviewSkin.costSilver;
			}
			GUI.Label(statusPos, costText, "centered");
		} else {
			GUI.Label(new Rect(statusPos), "Free", "centered");
		}
		
		if (!equipped && (owned || (currentPreviewSkin.costEpic <= 0 && currentPreviewSkin.costSilver <= 0))) {
			if (GUI.Button(new Rect(actionButtonPos), "Equip")) {
				ClearMessage();
				EquipSkin(currentPreviewSkin.id);
			}
		} else if (!owned && (currentPreviewSkin.costEpic > 0 || currentPreviewSkin.costSilver > 0)) {
			if (Player.GetPlayerData().epicPoints >= currentPreviewSkin.costEpic && Player.GetCareerData().money >= currentPreviewSkin.costSilver) {
				if (GUI.Button(actionButtonPos, "Buy")) {
					ClearMessage();
					if (BuySkin(currentPreviewSkin)) {
						EquipSkin(currentPreviewSkin.id);
					}
				}
			} else {
				if (GUI.Button(actionButtonPos, "Get More $/€")) {
					
					Store.Open(StoreInstanceManager.Page.SilverCoins, "customize");
				}
			}
		} else if (equipped) {
			if (currentPreviewSkin.id != "warrior_plain") {
				if (GUI.Button(new Rect(actionButtonPos), "Remove")) {
					ClearMessage();
					EquipSkin("warrior_plain");
				}
			}
			
		}		
	}
	
	void RevertSkin() {
		character.mainRenderer.material = CharacterSkinManager.GetMaterial(Player.GetCharacterData().texture);
		currentPreviewSkin = null;
	}
	
	void EquipSkin(string id) {
		Player.GetCharacterData().texture = id;
		PlayerController.Instance.combatController.mainRenderer.material = CharacterSkinManager.GetMaterial(id);
		character.mainRenderer.material = CharacterSkinManager.GetMaterial(id);
		Player.Save(true);
	}
	
	bool BuySkin(SkinContainer skin) {
		int epicCost = skin.costEpic;
		int moneyCost = skin.costSilver;
		
		if (Buy(epicCost, moneyCost)) {
			GameStats.Log("buy_equipment", new Dictionary<string, string>(){
				{"equipment_id", skin.data.id},
				{"equipment_category", "skin"},
				{"equipment_costsilver", moneyCost.ToString()},
				{"equipment_costepic", epicCost.ToString()},
			}, false);
			
			Player.GetCharacterData().availableSkins.Add(skin.data.id);
			
			EquipSkin(skin.data.id);
			EquipmentPersistentData.Unlock(skin.data.id);
			Player.Save(true);
			
			SetMessage(skin.data.name + " bought");
			
			return true;
		}
		
		if (epicCost > 0 && Player.GetPlayerData().epicPoints < epicCost) {
			SetMessage("Not enough epic points for " + skin.data.name + " ");
		}
		
		if (moneyCost > 0 && Player.GetCareerData().money < moneyCost) {
			SetMessage("Not enough silver for " + skin.data.name + " ");
		}
		
		return false;
	}
	
	void DrawGetSilver() {
		if (GUI.Button(backButtonPos, "Back", "buttonSquare")) {
			Back();
		}
	}
	
	void MakeLists() {
		
		availableWeapons = new List<EquipmentContainer>(){
			new EquipmentContainer("basicsword", EquipmentContainer.CostType.None, 0, 0),
			new EquipmentContainer("spear_hunting", EquipmentContainer.CostType.Silver, 10, 0),
			new EquipmentContainer("sword_fang", EquipmentContainer.CostType.Epic, 80, 0),
			new EquipmentContainer("sword_hawk", EquipmentContainer.CostType.Epic, 150, 0),
			new EquipmentContainer("sword_saex", EquipmentContainer.CostType.Epic, 40, 0),
			new EquipmentContainer("sword_gold", EquipmentContainer.CostType.Epic, 350, 0),
			new EquipmentContainer("axe_bearded", EquipmentContainer.CostType.Epic, 80, 0),
			new EquipmentContainer("spear_war", EquipmentContainer.CostType.Silver, 150, 0),
			new EquipmentContainer("spear_sunbeam", EquipmentContainer.CostType.Epic, 120, 0),		
		};
		if (EquipmentPersistentData.IsUnlocked("mace_dark")) {
			availableWeapons.Add(new EquipmentContainer("mace_dark",EquipmentContainer.CostType.None, 0, 0));			
		}
		if (EquipmentPersistentData.IsUnlocked("spear_adder")) {
			availableWeapons.Add(new EquipmentContainer("spear_adder",EquipmentContainer.CostType.None, 0, 0));			
		}
		
		availableShields = new List<EquipmentContainer>(){
			new EquipmentContainer("basicshield", EquipmentContainer.CostType.None, 0, 0),			
		};
		
		
		
		if (Player.GetCharacterData().clan == Clan.Bear) {
			availableShields.Add(new EquipmentContainer("shield_bear", EquipmentContainer.CostType.Silver, 40, 0));			
		} else if (Player.GetCharacterData().clan == Clan.Elk) {
			availableShields.Add(new EquipmentContainer("shield_elk", EquipmentContainer.CostType.Silver, 40, 0));			
		} else if (Player.GetCharacterData().clan == Clan.Eagle) {
			availableShields.Add(new EquipmentContainer("shield_eagle", EquipmentContainer.CostType.Silver, 40, 0));			
		}
        
        if (Player.GetCharacterData().religion == Religion.Christian)
        {
            availableShields.Add(new EquipmentContainer("basicShieldChristian", EquipmentContainer.CostType.None, 0, 0));
        }
        else if (Player.GetCharacterData().religion == Religion.Pagan)
        {
            availableShields.Add(new EquipmentContainer("basicShieldPagan", EquipmentContainer.CostType.None, 0, 0));
        }
        
		availableShields.Add(new EquipmentContainer("shield_star_blue", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_stripes", EquipmentContainer.CostType.Silver, 50, 0));
		availableShields.Add(new EquipmentContainer("shield_black_arrows", EquipmentContainer.CostType.Silver, 50, 0));
		availableShields.Add(new EquipmentContainer("shield_black_cross", EquipmentContainer.CostType.Epic, 90, 0));
		availableShields.Add(new EquipmentContainer("shield_dragon", EquipmentContainer.CostType.Epic, 90, 0));
		availableShields.Add(new EquipmentContainer("shield_star_yellow", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_roman", EquipmentContainer.CostType.Epic, 120, 0));
		availableShields.Add(new EquipmentContainer("shield_celtic_targe", EquipmentContainer.CostType.Epic, 150, 0));
		availableShields.Add(new EquipmentContainer("shield_metal_decorated", EquipmentContainer.CostType.Epic, 180, 0));
		availableShields.Add(new EquipmentContainer("shield_vortex", EquipmentContainer.CostType.Epic, 90, 0));
		availableShields.Add(new EquipmentContainer("shield_dragon_red", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_red_yellow_swirl", EquipmentContainer.CostType.Silver, 100, 0));
		availableShields.Add(new EquipmentContainer("shield_red_yellow", EquipmentContainer.CostType.Silver, 200, 0));
		availableShields.Add(new EquipmentContainer("shield_white_red", EquipmentContainer.CostType.Silver, 60, 0));
		availableShields.Add(new EquipmentContainer("shield_serpent_green", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_runic", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_holy_tree", EquipmentContainer.CostType.Epic, 75, 0));
		availableShields.Add(new EquipmentContainer("shield_sun", EquipmentContainer.CostType.Silver, 50, 0));
		availableShields.Add(new EquipmentContainer("shield_white_cross", EquipmentContainer.CostType.Silver, 50, 0));
		availableShields.Add(new EquipmentContainer("shield_x", EquipmentContainer.CostType.Silver, 50, 0));
		
		availableShields.Add(new EquipmentContainer("shield_flag_belgium", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_brazil", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_bulgaria", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_canada", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_china", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_czech", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_denmark", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_estonia", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_finland", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_france", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_germany", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_hungary", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_iceland", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_italy", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_jamaica", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_japan", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_mexico", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_netherlands", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_norway", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_poland", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_portugal", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_russia", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_slovakia", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_spain", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_sweden", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_switzerland", EquipmentContainer.CostType.Epic, 40, 0));			
		availableShields.Add(new EquipmentContainer("shield_flag_turkey", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_uk", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_ukraine", EquipmentContainer.CostType.Epic, 40, 0));
		availableShields.Add(new EquipmentContainer("shield_flag_usa", EquipmentContainer.CostType.Epic, 40, 0));
		
		availableBeards = new List<EquipmentContainer>(){
			new EquipmentContainer("beard_big_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_braided_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_braided_mustache_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_double_braided_blond", EquipmentContainer.CostType.Epic, 20, 0),
			new EquipmentContainer("beard_small_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_small_mustache_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_red", EquipmentContainer.CostType.Epic, 200, 0),
			new EquipmentContainer("beard_big_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_braided_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_braided_mustache_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_double_braided_dark", EquipmentContainer.CostType.Epic, 20, 0),
			new EquipmentContainer("beard_small_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("beard_small_mustache_dark", EquipmentContainer.CostType.Silver, 20, 0),
		};
		
		availableHats = new List<EquipmentContainer>(){
			new EquipmentContainer("hat_fur", EquipmentContainer.CostType.Silver, 70, 0),
			new EquipmentContainer("hat_hood", EquipmentContainer.CostType.Silver, 40, 0),
			new EquipmentContainer("hat_shaman", EquipmentContainer.CostType.Silver, 150, 0),
			new EquipmentContainer("hat_simple", EquipmentContainer.CostType.Silver, 25, 0),
			new EquipmentContainer("hair_long_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("hair_long_braided_blond", EquipmentContainer.CostType.Silver, 40, 0),
			new EquipmentContainer("hair_medium_blond", EquipmentContainer.CostType.Silver, 10, 0),
			new EquipmentContainer("hair_medium_braided_blond", EquipmentContainer.CostType.Silver, 30, 0),
			new EquipmentContainer("hair_ponytail_blond", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("hair_short_blond", EquipmentContainer.CostType.Silver, 10, 0),
			new EquipmentContainer("hair_long_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("hair_long_braided_dark", EquipmentContainer.CostType.Silver, 40, 0),
			new EquipmentContainer("hair_medium_dark", EquipmentContainer.CostType.Silver, 10, 0),
			new EquipmentContainer("hair_medium_braided_dark", EquipmentContainer.CostType.Silver, 30, 0),
			new EquipmentContainer("hair_ponytail_dark", EquipmentContainer.CostType.Silver, 20, 0),
			new EquipmentContainer("hair_short_dark", EquipmentContainer.CostType.Silver, 10, 0),
			new EquipmentContainer("helmet_norman", EquipmentContainer.CostType.Epic, 100, 0),
			new EquipmentContainer("helmet_eyeslits", EquipmentContainer.CostType.Epic, 150, 0),
			new EquipmentContainer("helmet_roman", EquipmentContainer.CostType.Epic, 200, 0),
		};
		
		availableBracelets = new List<EquipmentContainer>(){
			new EquipmentContainer("bracelet_1", EquipmentContainer.CostType.Silver, 200, 0),
			new EquipmentContainer("bracelet_2", EquipmentContainer.CostType.Silver, 200, 0),
			new EquipmentContainer("bracelet_3", EquipmentContainer.CostType.Silver, 500, 0),
		};
		if (EquipmentPersistentData.IsUnlocked("bracelet_light")) {
			availableBracelets.Add(new EquipmentContainer("bracelet_light", EquipmentContainer.CostType.Silver, 100, 0));		
		}
		
		availableNecklaces = new List<EquipmentContainer>(){
			new EquipmentContainer("necklace_dualaxe", EquipmentContainer.CostType.Silver, 150, 0),
			new EquipmentContainer("necklace_knot", EquipmentContainer.CostType.Silver, 150, 0),
			new EquipmentContainer("necklace_fangs", EquipmentContainer.CostType.Silver, 150, 0),
			new EquipmentContainer("necklace_thor", EquipmentContainer.CostType.Silver, 300, 0),
			new EquipmentContainer("necklace_horse", EquipmentContainer.CostType.Silver, 600, 0),
		};
		
		GameObject eqGo;
		Equipment eqC = null;
		for (int i = 0; i < Player.GetCharacterData().equipment.Count; i++) {
			eqGo = Resources.Load("Equipment/"+Player.GetCharacterData().equipment[i]) as GameObject;
			if (eqGo == null) {
				if (Debug.isDebugBuild) {
					Debug.LogWarning("Player equipment "+Player.GetCharacterData().equipment[i] + " has no prefab!");
				}
				
				continue;
			}
			eqC = eqGo.GetComponent<Equipment>();
			if (eqC != null) {
				if (eqC.slot == Equipment.Slot.Beard && !ListContains(availableBeards, eqC.id)) {
					availableBeards.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				} else if (eqC.slot == Equipment.Slot.Chest && !ListContains(availableNecklaces, eqC.id)) {
					availableNecklaces.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				} else if (eqC.slot == Equipment.Slot.Hat && !ListContains(availableHats, eqC.id)) {
					availableHats.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				} else if (eqC.slot == Equipment.Slot.ShieldHand && !ListContains(availableShields, eqC.id)) {
					availableShields.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				} else if (eqC.slot == Equipment.Slot.WeaponHand && !ListContains(availableWeapons, eqC.id)) {
					availableWeapons.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				} else if (eqC.slot == Equipment.Slot.Wrist && !ListContains(availableBracelets, eqC.id)) {
					availableBracelets.Add(new EquipmentContainer(eqC.id, EquipmentContainer.CostType.None, 0, 0));
				}
			}
		}
		availableSkins = new List<SkinContainer>(){
			new SkinContainer("warrior_plain", 0, 0),
			new SkinContainer("warrior_bandit", 30, 0),
			new SkinContainer("warrior_loner", 20, 0),
			new SkinContainer("warrior_organized", 70, 0),
			new SkinContainer("warrior_trader", 50, 0),
			new SkinContainer("warrior_warrior", 50, 0),
			
			new SkinContainer("warrior_camo", 0, 25),
			new SkinContainer("warrior_silverlight", 0, 50),
			new SkinContainer("warrior_holytree", 0, 50),
		};
        
		if (Player.GetCharacterData().religion == Religion.Christian) {
			availableSkins.Add(new SkinContainer("warrior_crusader", 250, 0));
		} else if (Player.GetCharacterData().religion == Religion.Pagan) {
			availableSkins.Add(new SkinContainer("warrior_pagan_warpaint", 150, 0));
		}
        
		if (Player.GetCharacterData().clan == Clan.Bear) {
			availableSkins.Add(new SkinContainer("warrior_bear_fanatic", 150, 0));
		} else if (Player.GetCharacterData().clan == Clan.Elk) {
			availableSkins.Add(new SkinContainer("warrior_elk_fanatic", 150, 0));
		} else if (Player.GetCharacterData().clan == Clan.Eagle) {
			availableSkins.Add(new SkinContainer("warrior_eagle_fanatic", 150, 0));
		} else if (Player.GetCharacterData().perks.Contains("last_of_a_lost_clan")) {
			availableSkins.Add(new SkinContainer("warrior_lynx", 250, 0));
		}
		
		SetUnlockEquipment(availableBeards);
		SetUnlockEquipment(availableBracelets);
		SetUnlockEquipment(availableHats);
		SetUnlockEquipment(availableNecklaces);
		SetUnlockEquipment(availableShields);
		SetUnlockEquipment(availableWeapons);
		SetUnlockSkin(availableSkins);
	}
	
	void SetUnlockEquipment(List<EquipmentContainer> containerList) {
		for (int j = 0; j < containerList.Count; j++) {
			if (EquipmentPersistentData.IsUnlocked(containerList[j].id)) {
				containerList[j].costEpic = 0;
				containerList[j].costSilver = 0;
			}
		}
	}
	
	void SetUnlockSkin(List<SkinContainer> containerList) {
		for (int j = 0; j < containerList.Count; j++) {
			if (EquipmentPersistentData.IsUnlocked(containerList[j].id)) {
				containerList[j].costEpic = 0;
				containerList[j].costSilver = 0;
			}
		}
	}
	
	bool ListContains(List<EquipmentContainer> containerList, string id) {
		for (int i = 0; i < containerList.Count; i++) {
			if (containerList[i].id == id) {
				return true;
			}
		}
		return false;
	}
	
	void SetMessage(string text) {
		if (message != string.Empty) {
			message += "\n";
		}
		message += text;
	}
	
	string GetMessage() {
		return message;
	}
	
	void ClearMessage() {
		message = string.Empty;
	}
	
	public enum State {
		Main,
		Category,
		Preview,
		GetSilver,
		PreviewSkin,
		Skins
	}
}
