using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>The program's scenes (examples/Start/Scenes.cs), started at the splash and driven by taps through the camera.</summary>
public abstract class BootTest : EngineTest {
	protected BootTest() {
		Scenes.RegisterAll();
	}

	/// <summary>Starts at build index 0 and runs until the scene is up.</summary>
	protected static void Boot(string scene = "MainMenu") {
		SceneManager.LoadScene(0);
		Assert.True(EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == scene, 400));
		EngineHost.Run(1f);
	}

	/// <summary>A save with a living character, made by the game and then left (the objects go, the save stays).</summary>
	protected static CharacterData SaveLivingCharacter(int epicPoints = 0) {
		Scenes.BuildGame();
		Player.Load();
		CharacterData c = new CharacterData();
		c.name = "Sigrid";
		c.level = 1;
		c.perks = new List<string> { "eagle_clan", "pagan", "stable", "warrior" };
		c.perks.ForEach(c.AddPerk);
		Player.GetPlayerData().epicPoints = epicPoints;
		Player.SetNewCharacter(c);
		EngineHost.Reset();
		Scenes.RegisterAll();
		return c;
	}

	/// <summary>A tap on the object with this name or shown label (one on the screen first), then time for the camera to move.</summary>
	protected static void Tap(string name) {
		Camera cam = Camera.main;
		Collider c = Object.FindObjectsOfType<Collider>()
			.Where(x => x.gameObject.name == name || x.GetComponentsInChildren<TextMesh>().Any(t => t.text == name))
			.OrderBy(x => OnScreen(cam.WorldToScreenPoint(x.bounds.center)) ? 0 : 1).First();
		Vector3 point = cam.WorldToScreenPoint(c.bounds.center);
		Input.SetMouse(point, true);
		EngineHost.Step();
		Input.SetMouse(point, false);
		EngineHost.Run(0.7f);
	}

	static bool OnScreen(Vector3 p) { return p.z > 0 && p.x >= 0 && p.y >= 0 && p.x <= Screen.width && p.y <= Screen.height; }

	protected static string Shown(string name) { return GameObject.Find(name).GetComponent<TextMesh>().text; }

	protected static string Label(string button) { return GameObject.Find(button).GetComponentInChildren<TextMesh>().text; }

	protected static bool Logged(string id) { return Prime31.FlurryAnalytics.loggedEvents.Any(e => e.Key == id); }

	protected static void Press(string label) {
		Object.FindObjectsOfType<Button>().First(b => b.GetComponentInChildren<Text>().text == label).onClick.Invoke();
		EngineHost.Step(2);
	}

	protected static string PopupTitle() {
		EngineHost.Step(3);
		return ModalDialogManager.Instance.IsPopupVisible ? GameObject.Find("Title").GetComponent<Text>().text : null;
	}
}

public class BootTests : BootTest {
	[Fact] // J1, J2, J3, J13: from an empty save the boot reaches the title screen, Continue hidden, camera at the new character.
	public void FreshStartReachesTitleScreen() {
		Boot();
		Assert.Equal(60, Application.targetFrameRate);
		Assert.False(Screen.autorotateToPortrait);
		Assert.False(Object.FindObjectOfType<MainMenu>().continueButton.activeSelf);
		Assert.Null(GameObject.Find("Replays"));
		Assert.Equal("Sounds: On", Label("Sounds"));
		Assert.Equal(new Vector3(30, 0, -10), Camera.main.transform.position);
		Assert.True(Logged("game_started_new"));
		Assert.Equal(QualityMenu.highestLevel, PlayerPrefs.GetInt("quality_level"));
		Assert.False(LoadingSpinner.Instance.gameObject.activeSelf);
		Assert.Equal(1, Object.FindObjectsOfType<Game>().Length);
	}

	[Fact] // J2: a saved living character is continued into its region; a dead one goes to the title screen.
	public void SavedCharacterContinuesOrDies() {
		SaveLivingCharacter();
		Boot("Home");
		Assert.True(Logged("game_started_continue"));
		Assert.Equal("Sigrid", Player.GetCharacterData().name);

		Player.GetCharacterData().isAlive = false;
		Player.Save(false);
		EngineHost.Reset();
		Scenes.RegisterAll();
		Boot();
		Assert.False(Object.FindObjectOfType<MainMenu>().continueButton.activeSelf);
	}

	[Fact] // J3, J4: the title screen of a player with a living character: Continue shown; New Game flies to the play menu.
	public void NewGameButtonGoesToPlayMenuWithLivingCharacter() {
		Boot();
		CharacterData c = new CharacterData();
		c.perks = new List<string> { "elk_clan", "christian", "stable" };
		Player.SetNewCharacter(c);
		SceneManager.LoadScene("MainMenu");
		EngineHost.Run(1f);
		Assert.True(GameObject.Find("Continue").activeSelf);
		Assert.Equal(new Vector3(0, 0, -10), Camera.main.transform.position);
		Tap("New Game");
		Assert.Equal(new Vector3(0, -20, -10), Camera.main.transform.position);
		Tap("Continue");
		EngineHost.Run(0.5f);
		Assert.Equal("Home", SceneManager.GetActiveScene().name);
	}

	[Fact] // J5: the previous-character card of a living character.
	public void PreviousCharacterCardShowsTheCharacter() {
		SaveLivingCharacter(7);
		Boot("Home");
		SceneManager.LoadScene("MainMenu");
		EngineHost.Run(1f);
		Assert.Equal("Sigrid", Shown("CharacterName"));
		Assert.Equal("Level 1 Eagle Clan Pagan\nGlory: 0 Mundane\nWealth: $0\nEpic Points: €7\nAge: " + Aging.GetAgeTitle(0), Shown("CharacterStats"));
		Warrior posed = GameObject.Find("Pose").GetComponentInChildren<Warrior>();
		Assert.Equal("Sigrid", posed.characterData.name);
		Assert.Same(GameObject.Find("Weapon").transform, posed.weapon.transform.parent);
	}

	[Fact] // J6: the stats board lists the lifetime totals, characters per clan in the board's order.
	public void StatsBoardListsLifetimeTotals() {
		Boot();
		Player.Instance.totalStats.deaths = 3;
		Player.Instance.totalStats.charactersClan[3] = 2;
		Tap("Back");
		Tap("Stats");
		Assert.Equal(new Vector3(0, 20, -10), Camera.main.transform.position);
		Assert.StartsWith("Deaths\nTotal Glory", Shown("StatNames"));
		Assert.Equal(new[] { "3", "0", "0", "0", "0", "0", "2", "0", "0" }, Shown("StatValues").Split('\n'));
	}

	[Fact] // J7, J113: the web link opens the studio page; the sound and music buttons switch and keep their setting.
	public void TitleButtonsOpenLinkAndSwitchSound() {
		Boot();
		Tap("Back");
		Tap("Website");
		Assert.Equal("https://www.studio.example/", Application.openedUrls.Single());
		Assert.True(Logged("weblink"));
		Tap("Sounds");
		Tap("Music");
		Assert.Equal("Sounds: Off", Label("Sounds"));
		Assert.Equal("Music: Off", Label("Music"));
		Assert.Equal(0, PlayerPrefs.GetInt("sounds_on", 1));
		Assert.Equal(0, PlayerPrefs.GetInt("music_on", 1));
		Assert.False(SoundManager.isSoundsOn);
		Tap("Sounds");
		Assert.True(SoundManager.isSoundsOn);
	}

	[Fact] // J8, J11: Escape on the title screen asks before quitting; Cancel keeps the game running, QUIT ends it.
	public void EscapeAsksBeforeQuitting() {
		Boot();
		Input.PressKey(KeyCode.Escape);
		Assert.Equal("QUIT", PopupTitle());
		Assert.False(ScreenManager.RenderOnGUI);
		Press("Cancel");
		Assert.False(Application.quitRequested);
		Assert.True(ScreenManager.RenderOnGUI);
		Input.PressKey(KeyCode.Escape);
		PopupTitle();
		Press("QUIT");
		Assert.True(Application.quitRequested);
	}

	[Fact] // J11: popups queue; each click runs its callback and shows the next; an empty secondary button is hidden.
	public void PopupsShowOneAtATime() {
		Scenes.BuildGame();
		List<string> clicked = new List<string>();
		ModalDialogManager.Instance.ShowPopup("First", "one", "OK", () => clicked.Add("first"));
		ModalDialogManager.Instance.ShowPopup("Second", "two", "Yes", () => clicked.Add("yes"), "No", () => clicked.Add("no"));
		Assert.Equal("First", PopupTitle());
		Assert.False(GameObject.Find("secondaryButton") != null);
		Press("OK");
		Assert.Equal("Second", PopupTitle());
		Press("No");
		Assert.Equal(new[] { "first", "no" }, clicked);
		Assert.Null(PopupTitle());
	}

	[Fact] // J9: the loading screen names the place being loaded and goes with the scene load.
	public void LoadingScreenNamesThePlace() {
		SaveLivingCharacter();
		Boot("Home");
		Player.GetPlayerData().playerState = PlayerData.State.Levelup;
		LoadingScreen.SetLoading(true);
		EngineHost.Step();
		Assert.Contains(GUI.Record, e => e.text == "Level Up" && e.style == "title");
		GameScenes.SceneManager.LoadScene(GameScenes.SceneManager.Scene.MainMenu);
		EngineHost.Step(2);
		Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
		Assert.False(LoadingScreen.loading);
	}

	[Fact] // J10: the spinner shows a label, changes it and hides after its animation.
	public void SpinnerShowsAndHides() {
		Scenes.BuildGame();
		LoadingSpinner.Instance.Show("Signing in");
		EngineHost.Step();
		Assert.True(LoadingSpinner.Instance.isActiveAndEnabled);
		LoadingSpinner.Instance.SetLabel(null);
		Assert.False(GameObject.Find("Label") != null);
		LoadingSpinner.Instance.Hide();
		EngineHost.Run(1f);
		Assert.False(LoadingSpinner.Instance.gameObject.activeSelf);
	}

	[Fact] // J12: banners come one at a time, slide in from above the screen, hold and leave; a tap cuts the hold short.
	public void BannersComeOneAtATime() {
		Screen.height = 1600;
		try {
			Scenes.BuildGame();
			OverlayMessageManager.ShowMessage("New Building", "Smithy built");
			OverlayMessageManager.ShowMessage("Level Up", "Level 2");
			EngineHost.Step();
			GUI.Entry banner = GUI.Record.First(e => e.kind == "Button");
			Assert.True(banner.rect.y + banner.rect.height <= 144 * 1f / 30, "a new banner starts above the screen");
			EngineHost.Run(3f);
			Assert.Contains(GUI.Record, e => e.text == "New Building");
			Assert.Equal(0, GUI.Record.First(e => e.kind == "Button").rect.y);
			GUI.QueuePress("none");
			EngineHost.Run(2.5f);
			Assert.Contains(GUI.Record, e => e.text == "Level Up");
		} finally { Screen.height = 720; }
	}

	[Fact] // J13: losing and regaining focus ends and starts the analytics session.
	public void FocusStartsAndEndsAnalyticsSession() {
		Scenes.BuildGame();
		List<string> lines = new List<string>();
		Debug.logged += lines.Add;
		EngineHost.SendApplicationMessage("OnApplicationFocus", true);
		EngineHost.SendApplicationMessage("OnApplicationFocus", false);
		Debug.logged -= lines.Add;
		Assert.Contains(lines, l => l.Contains("Flurry: session started"));
		Assert.Contains(lines, l => l.Contains("Flurry: session ended"));
		Assert.False(FocusManager.flurryActive);
	}

	[Fact] // J77, J78: a save is kept verified on the device and read back; an altered copy gives a blank save.
	public void SaveIsReadBackAndAlteredSaveIsRefused() {
		SaveLivingCharacter(12);
		Scenes.BuildGame();
		Assert.Equal("Sigrid", SaveManager.Instance.LocalSave.characterData.name);
		Assert.Equal(12, SaveManager.Instance.LocalSave.playerData.epicPoints);
		PlayerPrefs.SetString("GameStateLocal", PlayerPrefs.GetString("GameStateLocal").Replace("\"epicPoints\":12", "\"epicPoints\":9999"));
		EngineHost.Reset();
		Scenes.BuildGame();
		Assert.Equal(0, SaveManager.Instance.LocalSave.playerData.epicPoints);
		Assert.True(string.IsNullOrEmpty(SaveManager.Instance.LocalSave.characterData.name));
	}

	[Fact] // J121: the title's scenery camera orbits its shots in turn, each with its far plane; a shot joins at its start.
	public void SceneryCameraCyclesShots() {
		Boot();
		MainMenuCamera scenery = MainMenuCamera.Instance;
		Assert.Equal(new[] { "LakeShot", "VillageShot" }, scenery._positions.Select(p => p.name)); // the lake joined at its start
		Assert.Equal(30f, Flat(GameObject.Find("LakeShot").transform.position - scenery.transform.position), 1);
		EngineHost.Run(6f);
		Assert.Equal(30f, Flat(GameObject.Find("VillageShot").transform.position - scenery.transform.position), 1);
		Assert.Equal(50f, scenery.GetComponent<Camera>().farClipPlane);
	}

	static float Flat(Vector3 v) { return new Vector2(v.x, v.z).magnitude; }

	[Fact] // J126: F1 saves a numbered screenshot and counts it.
	public void F1SavesScreenshot() {
		ScreenshotUtility shots = null;
		EngineHost.Build(() => shots = new GameObject("Shots").AddComponent<ScreenshotUtility>());
		shots.path = dataPath;
		EngineHost.Step();
		Input.PressKey(KeyCode.F1);
		EngineHost.Step(2);
		Assert.Equal(1, PlayerPrefs.GetInt("screenshot_count"));
		Assert.Single(System.IO.Directory.GetFiles(dataPath, "*.png"));
	}
}
