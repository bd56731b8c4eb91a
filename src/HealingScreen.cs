/*
 * Runs a sauna screen, drawn with immediate-mode GUI, where the current character's wounds are
 * healed for epic points. A lazily created singleton GameObject holds it. Start turns off the main
 * camera; Close2 turns it back on, clears the singleton and destroys the object, so every visit
 * builds a fresh instance. OnSaunaOpen reports opening and closing, and OnHeal reports how many
 * wounds were healed.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class HealingScreen : MonoBehaviour {
	
	public static event Action<bool> OnSaunaOpen;
	public static event Action<int> OnHeal;
	
	public bool isActive = false;
	
	public Texture saunaImage;
	
	private static HealingScreen instance;
	public static HealingScreen Instance
    {
        get
        {
			// Loads the sauna picture when the object is created; Close2 unloads it again.
			if (instance == null)
            {
                GameObject screenObject = new GameObject("HealingScreen");
                instance = screenObject.AddComponent<HealingScreen>();
				instance.saunaImage = Resources.Load("AdventureScreens/Sauna") as Texture;
			
				if(Debug.isDebugBuild){
					Debug.Log("New Sauna object created.");
				}
            }
            return instance;
        }
    }
	
	/// <summary>
	/// The open sauna, if any; unlike Instance it creates none.
	/// </summary>
	public static HealingScreen Current { get { return instance; } }
	
	/// <summary>
	/// Camera that was main when the screen started, re-enabled on close.
	/// </summary>
	Camera lastCamera;
	
	void Start() {
		lastCamera = Camera.main;
		if(lastCamera != null) {
			lastCamera.enabled = false;
		}
	}
	
	void Update() {
	}
	
	/// <summary>
	/// The world is hidden and input blocked only from normal play with wounds to heal, yet Open
	/// runs in every case.
	/// </summary>
	public void OnPlayerActivate() {
		if(Game.Instance.State == Gamestate.Play && !isActive && Player.GetCharacterData().wounds > 0) {
			Game.Instance.State = Gamestate.Uninteractive;
			ScreenManager.HideWorld();
		}
		Open();
	}
	
	public void Open() {
		isActive = true;
		if(OnSaunaOpen != null){
			OnSaunaOpen(true);
		}
	}

	public void Close() {
		// Defers teardown by 0.05 seconds; Invoke finds Close2 by name, so renaming it breaks
		// closing.
		Invoke("Close2", 0.05f);
	}
	
	public void Close2() {
		isActive = false;
		// During the adventure's healing state the world stays hidden and the game state is left
		// unchanged.
		if(AdventureManager.Instance.AdventureState != AdventureManager.State.Healing){
			ScreenManager.ShowWorld();
			Game.Instance.State = Gamestate.Play;
		}

		if(OnSaunaOpen != null){
			OnSaunaOpen(false);
		}
		
		// Clearing the static makes the next Instance access create a new object; Destroy takes
		// effect at the end of the frame, so the camera lines below still run.
		instance = null;
		Resources.UnloadAsset(saunaImage);
		Destroy(gameObject);
		
		if(lastCamera != null) {
			lastCamera.enabled = true;
		}
	}
	
	void OnGUI() {
		if(!ScreenManager.RenderOnGUI){
			return;
		}
		
	  	// Draws nothing while paused or while the store is open, even though isActive stays true.
	  	if(isActive && !Game.IsPaused && !Store.Instance.isOpen) {
			ScreenManager.SetGUISkin();
			GUI.DrawTexture(new Rect(0,0,Screen.width, Screen.height), AdventureManager.Instance.background);
			
			// ------------ TITLE ------------------
			GUI.Label(new Rect(0, 0, Screen.width, Screen.height*0.1f), "A Healing Sauna", "title");
			
			GUI.DrawTexture(new Rect(Screen.width - Screen.height*0.5f, Screen.height*0.2f, Screen.height*0.35f, Screen.height*0.35f), saunaImage);
			
			GUI.Label(new Rect(Screen.width*0.05f, Screen.height*0.12f, Screen.width*0.5f, Screen.height*0.4f), 
				"Sauna is a place of healing for both body and soul.\n\n" +
				"You have " + Player.GetCharacterData().wounds + " wound(s).\n" +
				"Epic Points: " + Player.GetPlayerData().epicPoints);
			
			// healCost is per wound, and the heal-all price is healCost times wounds: for example,
			// 3 wounds at 5 points cost 15.
			int healCost = Epic.GetHealingCost(Player.GetCharacterData());
			if(Player.GetCharacterData().wounds > 0){
				// Unaffordable buttons are drawn red and open the epic points store instead of
				// healing.
				if(Player.GetPlayerData().epicPoints >= healCost) {
					GUI.contentColor = Color.white;
					if(GUI.Button(new Rect(Screen.width*0.1f, Screen.height*0.65f, Screen.height*0.8f, Screen.height*0.1f), "Heal 1 wound €" + healCost, "btn_8x1")) {
						if(this.enabled){
							SoundManager.PlaySound(SoundManager.SoundEffect.Click);
						}
						// Wounds drop and the spend is logged only when PayEpic succeeds.
						if(Player.PayEpic(healCost)){
							string eventName = "use_epic";
							Dictionary<string, string> eventParams = new Dictionary<string, string>();
							eventParams.Add("amount", healCost.ToString());
							eventParams.Add("context", "healing");
							GameStats.Log(eventName, eventParams);
							
							Heal(1);
						}
					}
				}
				else{
					GUI.contentColor = Color.red;
					if(GUI.Button(new Rect(Screen.width*0.1f, Screen.height*0.65f, Screen.height*0.8f, Screen.height*0.1f), "Heal 1 wound €" + healCost, "btn_8x1")) {
						Store.Open(StoreInstanceManager.Page.EpicPoints, "Healing");
					}
				}
			}
			// Heal all is offered only for two or more wounds; a single wound is covered by the
			// button above.
			if(Player.GetCharacterData().wounds > 1){
				GUI.contentColor = Color.white;
				if(Player.GetPlayerData().epicPoints >= healCost * Player.GetCharacterData().wounds) {
					if(GUI.Button(new Rect(Screen.width*0.1f, Screen.height*0.75f, Screen.height*0.8f, Screen.height*0.1f), "Heal all wounds (" + healCost*Player.GetCharacterData().wounds + " Epic Points)", "btn_8x1")) {
						SoundManager.PlaySound(SoundManager.SoundEffect.Click);
						
						if(Player.GetCharacterData().wounds > 0 && Player.PayEpic(healCost * Player.GetCharacterData().wounds)){
							string eventName = "use_epic";
							Dictionary<string, string> eventParams = new Dictionary<string, string>();
							eventParams.Add("amount", (healCost * Player.GetCharacterData().wounds).ToString());
							eventParams.Add("context", "healing");
							GameStats.Log(eventName, eventParams);
							
							Heal(Player.GetCharacterData().wounds);
						}
					}
				}
				else{
					GUI.contentColor = Color.red;
					if(GUI.Button(new Rect(Screen.width*0.1f, Screen.height*0.75f, Screen.height*0.8f, Screen.height*0.1f), "Heal all wounds (" + healCost*Player.GetCharacterData().wounds + " Epic Points)", "btn_6x1")) {
						Store.Open(StoreInstanceManager.Page.EpicPoints, "Healing");
					}
				}
			}
			
			GUI.contentColor = Color.white;
			if(GUI.Button(new Rect(Screen.width*0.1f, Screen.height*0.85f, Screen.height*0.8f, Screen.height*0.1f), "Exit", "btn_8x1")) {
				SoundManager.PlaySound(SoundManager.SoundEffect.Click);
				Close();
			}
			
			if(GUI.Button(new Rect(Screen.width - Screen.height*0.21f, Screen.height*0.01f, Screen.height*0.2f, Screen.height*0.2f), GUIContent.none, AdventureManager.Instance.characterButtonStyle)) {
				// Hides this screen while the character menu is open; the callback shows it again.
				this.gameObject.SetActive(false);
				CharacterMenu.Open(Player.GetCareerData(), Player.GetCharacterData(), delegate { this.gameObject.SetActive(true); }, false);
			}
	 	}
	}
	
	/// <summary>
	/// Subtracts the healed wounds from the current character and reports the count to OnHeal
	/// listeners.
	/// </summary>
	void Heal(int amount){
		Player.GetCharacterData().wounds -= amount;
		if(OnHeal!=null){
			OnHeal(amount);
		}
	}
}
