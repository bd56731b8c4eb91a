/*
 * The persistent controller of the story. It starts an adventure at a giver, shows its screens
 * and the choices whose requirements hold, applies the picked choice (AdventureChoice.Apply) and
 * shows the message it leaves. A fight choice opens the pre-fight preview; "Fight" applies the
 * choice and loads the arena, where the combat reads LastChoice and currentEntryPointId; a won
 * fight goes on at the choice's next screen when the home loads again. When an adventure ends the
 * level-up, aging and healing screens follow as needed, then the world is shown again and the
 * region's scene loads anew (givers, props and lists follow the career, and the home's arrival
 * rules run again). enabled is true while any of these screens runs; StateChanged reports each
 * change of state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AdventureManager : MonoBehaviour {
	public enum State {
		Normal,
		Adventure,
		Levelup,
		Aging,
		Healing
	}

	public static AdventureManager Instance { get; private set; }

	public static event Action<State> StateChanged;

	public Texture background;
	public Texture agingScreenImage;
	public Texture previewImage;
	public Texture whiteImage;
	public Texture topOrnament;
	public GUIStyle characterButtonStyle;
	/// <summary>
	/// The scene an adventure fight is fought in.
	/// </summary>
	public string combatScene = "Arena";

	public int currentEntryPointId;
	public AdventureScreen currentScreen;

	public AdventureChoice LastChoice { get; private set; }

	State current = State.Normal;

	public State state {
		get { return current; }
	}

	public State AdventureState {
		get { return current; }
	}

	List<AdventureChoice> shownChoices = new List<AdventureChoice>();
	string message;
	LevelupScreen levelupScreen;
	CombatPreview combatPreview;
	/// <summary>
	/// A screen put aside by a level-up; it is shown again once the level-ups are done.
	/// </summary>
	AdventureScreen pausedScreen;
	/// <summary>
	/// The screen a won adventure fight leads to, shown when the home loads again (0 = none).
	/// </summary>
	int screenAfterCombat;
	bool healingOffered;

	void Awake() {
		if (Instance != null && Instance != this) {
			Destroy(gameObject);
			return;
		}
		Instance = this;
		DontDestroyOnLoad(gameObject);
		enabled = false;
		Home.OnLoadHome += OnLoadHome;
		HealingScreen.OnSaunaOpen += OnSaunaOpen;
	}

	void OnDestroy() {
		if (Instance != this)
			return;
		Instance = null;
		Home.OnLoadHome -= OnLoadHome;
		HealingScreen.OnSaunaOpen -= OnSaunaOpen;
	}

	void SetState(State newState) {
		enabled = newState != State.Normal;
		if (current == newState)
			return;
		current = newState;
		if (StateChanged != null)
			StateChanged(newState);
	}

	/// <summary>
	/// Hides the world and stops play while a screen of the manager is up.
	/// </summary>
	void Enter(State newState) {
		if (current == State.Normal) {
			ScreenManager.HideWorld();
			if (Game.Instance != null)
				Game.Instance.State = Gamestate.Uninteractive;
		}
		SetState(newState);
	}

	public void StartAdventure(int entryPointId, AdventureScreen screen) {
		currentEntryPointId = entryPointId;
		LastChoice = null;
		message = null;
		combatPreview = null;
		healingOffered = false;
		Player.GetCareerData().adventures.Add(entryPointId);
		ShowScreen(screen);
	}

	void ShowScreen(AdventureScreen screen) {
		if (currentScreen != null && currentScreen != screen)
			currentScreen.ReleaseImage();
		if (screen == null) {
			Next();
			return;
		}
		currentScreen = screen;
		screen.LoadImage();
		shownChoices.Clear();
		for (int i = 0; i < screen.choices.Count; i++) {
			screen.choices[i].Clean();
			if (screen.choices[i].RequirementsMet())
				shownChoices.Add(screen.choices[i]);
		}
		Enter(State.Adventure);
		SaveState(PlayerData.State.Adventure);
	}

	/// <summary>
	/// The player picks a choice on the current screen: a fight opens the preview, any other
	/// choice is applied at once and leads to its next screen (after the message it leaves).
	/// </summary>
	void Choose(AdventureChoice choice) {
		if (!choice.CanAfford())
			return;
		LastChoice = choice;
		PlayerData data = Player.GetPlayerData();
		data.lastAdventureId = currentEntryPointId;
		data.lastScreen = currentScreen.id;
		data.lastChoice = choice.id;
		if (choice.isFight) {
			CharacterData opponent = AdventureFactory.GetCharacter(choice.characterId);
			if (opponent != null && opponent.name.StartsWith("_"))
				opponent = GenericOpponent.GetOpponent(currentEntryPointId, opponent);
			combatPreview = new CombatPreview();
			combatPreview.Init(Player.GetCharacterData(), opponent);
			return;
		}
		choice.Apply();
		Player.GetCareerData().experience += choice.rewardExperience;
		if (message == null)
			GoOn();
	}

	/// <summary>
	/// After a choice: its next screen, or the end of the adventure.
	/// </summary>
	void GoOn() {
		if (LastChoice != null && LastChoice.nextScreenId > 0)
			ShowScreen(AdventureFactory.GetScreen(LastChoice.nextScreenId, currentEntryPointId));
		else
			Next();
	}

	public void SetMessage(string text) {
		message = text;
	}

	public void CancelCombatPreview() {
		combatPreview = null;
		LastChoice = null;
	}

	public void StartCombat() {
		combatPreview = null;
		LastChoice.Apply();
		screenAfterCombat = LastChoice.nextScreenId;
		message = null;
		if (currentScreen != null)
			currentScreen.ReleaseImage();
		SetState(State.Normal);
		SaveState(PlayerData.State.Combat);
		LoadingScreen.SetLoading(true);
		UnityEngine.SceneManagement.SceneManager.LoadScene(combatScene);
	}

	void OnLoadHome() {
		pausedScreen = null;
		if (screenAfterCombat > 0 && Player.GetCharacterData().isAlive) {
			int screenId = screenAfterCombat;
			screenAfterCombat = 0;
			healingOffered = false;
			ShowScreen(AdventureFactory.GetScreen(screenId, currentEntryPointId));
		}
		else if (Aging.IsAging(Player.GetCareerData(), Player.GetCharacterData())) {
			Enter(State.Aging);
			SaveState(PlayerData.State.Aging);
		}
		screenAfterCombat = 0;
	}

	public void StartLevelUp() {
		if (current == State.Adventure)
			pausedScreen = currentScreen;
		Enter(State.Levelup);
		levelupScreen = new LevelupScreen();
		levelupScreen.Init();
	}

	public void ContinueAfterLevelUp() {
		levelupScreen = null;
		if (Experience.CanLevelUp(Player.GetCareerData(), Player.GetCharacterData())) {
			StartLevelUp();
		}
		else if (pausedScreen != null) {
			AdventureScreen screen = pausedScreen;
			pausedScreen = null;
			ShowScreen(screen);
		}
		else {
			Next();
		}
	}

	public void ContinueAfterAging() {
		Next();
	}

	/// <summary>
	/// The steps after an adventure, in order: level-ups, aging, the sauna for a wounded character,
	/// then back to the world.
	/// </summary>
	void Next() {
		CareerData career = Player.GetCareerData();
		CharacterData character = Player.GetCharacterData();
		if (Experience.CanLevelUp(career, character)) {
			StartLevelUp();
			pausedScreen = null;
		}
		else if (Aging.IsAging(career, character)) {
			Enter(State.Aging);
			SaveState(PlayerData.State.Aging);
		}
		else if (character.wounds > 0 && !healingOffered && current != State.Normal) {
			healingOffered = true;
			Enter(State.Healing);
			HealingScreen.Instance.Open();
		}
		else {
			EndAdventure();
		}
	}

	void OnSaunaOpen(bool open) {
		if (!open && current == State.Healing)
			Next();
	}

	void EndAdventure() {
		bool wasRunning = current != State.Normal;
		if (currentScreen != null)
			currentScreen.ReleaseImage();
		currentScreen = null;
		message = null;
		SetState(State.Normal);
		if (!wasRunning)
			return;
		ScreenManager.ShowWorld();
		if (Game.Instance != null)
			Game.Instance.State = Gamestate.Play;
		SaveState(PlayerData.State.Home);
		if (GameObject.Find("AdventureEntryPointSlots") != null)
			Region.LoadRegion(Region.current);
	}

	/// <summary>
	/// Forgets the running adventure, e.g. when a new character is made.
	/// </summary>
	public void Clear() {
		currentEntryPointId = 0;
		currentScreen = null;
		LastChoice = null;
		message = null;
		combatPreview = null;
		levelupScreen = null;
		pausedScreen = null;
		screenAfterCombat = 0;
		SetState(State.Normal);
	}

	/// <summary>
	/// Keeps the given state as the player's, with the adventure step in it, and saves.
	/// </summary>
	public void SaveState(PlayerData.State playerState) {
		PlayerData data = Player.GetPlayerData();
		if (data == null)
			return;
		data.playerState = playerState;
		if (playerState == PlayerData.State.Adventure && currentScreen != null) {
			data.lastAdventureId = currentEntryPointId;
			data.lastScreen = currentScreen.id;
		}
		if (SaveManager.Instance != null)
			SaveManager.Instance.Save(false);
	}

	public void DrawBackground() {
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), background);
	}

	void OnGUI() {
		if (!ScreenManager.RenderOnGUI || Game.IsPaused || (Store.Instance != null && Store.Instance.isOpen))
			return;
		ScreenManager.SetGUISkin();
		if (current == State.Levelup && levelupScreen != null) {
			levelupScreen.Draw();
		}
		else if (current == State.Aging) {
			Aging.DrawAgingScreen(Player.GetCharacterData());
		}
		else if (current == State.Adventure && combatPreview != null) {
			combatPreview.Draw();
		}
		else if (current == State.Adventure && message != null) {
			DrawMessage();
		}
		else if (current == State.Adventure && currentScreen != null) {
			DrawScreen();
		}
		// The wealth panel on the screens it names as the store's origins.
		if (current == State.Adventure)
			WealthDisplay.DrawAdventureMode();
		else if (current == State.Levelup)
			WealthDisplay.DrawLevelUpMode();
		else if (current == State.Aging)
			WealthDisplay.Draw();
		else if (current == State.Healing)
			WealthDisplay.DrawHealingMode();
	}

	void DrawMessage() {
		DrawBackground();
		GUI.Label(new Rect(Screen.width * 0.1f, Screen.height * 0.3f, Screen.width * 0.8f, Screen.height * 0.3f), message, "centered");
		if (GUI.Button(new Rect(Screen.width * 0.5f - Screen.height * 0.4f, Screen.height * 0.75f, Screen.height * 0.8f, Screen.height * 0.1f), "Continue", "btn_8x1")) {
			SoundManager.PlaySound(SoundManager.SoundEffect.Click);
			message = null;
			GoOn();
		}
	}

	void DrawScreen() {
		DrawBackground();
		GUI.Label(new Rect(0, 0, Screen.width, Screen.height * 0.1f), currentScreen.title, "title");
		if (currentScreen.image != null)
			GUI.DrawTexture(new Rect(Screen.width - Screen.height * 0.5f, Screen.height * 0.15f, Screen.height * 0.45f, Screen.height * 0.45f), currentScreen.image);
		GUI.Label(new Rect(Screen.width * 0.05f, Screen.height * 0.12f, Screen.width * 0.9f - Screen.height * 0.5f, Screen.height * 0.45f), currentScreen.text);
		float height = Screen.height * 0.08f;
		for (int i = 0; i < shownChoices.Count; i++) {
			AdventureChoice choice = shownChoices[i];
			string label = choice.text + (choice.costMoney > 0 ? " ($" + choice.costMoney + ")" : string.Empty);
			GUI.contentColor = choice.CanAfford() ? Color.white : Color.gray;
			if (GUI.Button(new Rect(Screen.width * 0.05f, Screen.height * 0.6f + i * height, Screen.width * 0.9f, height), label, "btn_8x1")) {
				SoundManager.PlaySound(SoundManager.SoundEffect.Click);
				Choose(choice);
			}
		}
		GUI.contentColor = Color.white;
	}
}
