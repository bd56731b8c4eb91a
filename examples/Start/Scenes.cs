// The scenes of the build, as the host registers them: the objects each scene holds and their serialized references.
// The title menu is a row of 3D pages; its camera moves between them and a tap reaches the buttons through it.
using System;
using System.Reflection;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Builds every scene in code instead of loading scene files: each build method creates the
/// objects, and the private serialized fields a scene file would fill are set by reflection through
/// Set and Get.
/// </summary>
public static class Scenes {
	public static void RegisterAll() {
		// Each scene is registered with its name, a number from 0 to 5 and the method that builds
		// it; the last three scenes are built by their own classes.
		EngineHost.RegisterScene("Splash", 0, BuildSplash);
		EngineHost.RegisterScene("GameLoader", 1, BuildGameLoader);
		EngineHost.RegisterScene("MainMenu", 2, BuildMainMenu);
		EngineHost.RegisterScene("Home", 3, HomeScene.Build);
		EngineHost.RegisterScene("Arena", 4, ArenaScene.Build);
		EngineHost.RegisterScene("Funeral-1", 5, FuneralScene.Build);
	}

	public static void BuildSplash() {
		// Resources.Load returns null when no "splash" asset exists, and the splash component then
		// gets no texture.
		new GameObject("Splash").AddComponent<SplashScreen>().splashTexture = Resources.Load<Texture>("splash");
	}

	/// <summary>The loader scene: the persistent game object (made once) and the loader.</summary>
	public static void BuildGameLoader() {
		// The Game object survives scene loads (DontDestroyOnLoad in BuildGame), so a later load
		// of this scene reuses it instead of building a second one.
		if (Game.Instance == null)
			BuildGame();
		new GameObject("GameLoader").AddComponent<GameLoader>();
	}

	/// <summary>The "Game" object that lives across scenes: the game state and the managers the scripts find under it.</summary>
	public static Game BuildGame() {
		// game is assigned inside the callback given to EngineHost.Build and returned after it, so
		// the result is whatever that callback set, or null if it did not run.
		Game game = null;
		EngineHost.Build(() => {
			GameObject go = new GameObject("Game");
			// Keeps the object and everything added under it alive across scene loads.
			Object.DontDestroyOnLoad(go);
			game = go.AddComponent<Game>();
			go.AddComponent<SaveManager>();
			go.AddComponent<ScreenManager>();
			go.AddComponent<FocusManager>();
			LoadingScreen loading = go.AddComponent<LoadingScreen>();
			loading.bg = Resources.Load<Texture>("GUI/background");
			// Both GUI skins are new, empty GUISkin instances made at run time, not loaded assets.
			loading.guiSkin = ScriptableObject.CreateInstance<GUISkin>();
			OverlayMessageManager overlay = go.AddComponent<OverlayMessageManager>();
			// The overlay shares the loading screen's background texture.
			overlay.bg = loading.bg;
			overlay.overlaySkin = ScriptableObject.CreateInstance<GUISkin>();
			go.AddComponent<AudioSource>();
			AmbientMusic music = go.AddComponent<AmbientMusic>();
			// GetFields() with no flags lists AmbientMusic's public fields; each one of type
			// AudioClip is loaded from the path "Music/" plus the field's own name, so a clip
			// field named X reads "Music/X".
			foreach (FieldInfo f in typeof(AmbientMusic).GetFields())
				if (f.FieldType == typeof(AudioClip)) f.SetValue(music, Resources.Load<AudioClip>("Music/" + f.Name));

			// Popups: a canvas with title, message and three buttons, hidden until a popup comes.
			ModalDialogManager dialogs = Ui(go, "Dialogs").AddComponent<ModalDialogManager>();
			// Set returns the value it stored, so the new canvas can be disabled in the same
			// statement; the popup starts with a disabled canvas and an inactive panel.
			Set(dialogs, "canvas", dialogs.gameObject.AddComponent<Canvas>()).enabled = false;
			Set(dialogs, "canvasGroup", dialogs.gameObject.AddComponent<CanvasGroup>());
			GameObject panel = Ui(dialogs.gameObject, "Panel");
			panel.SetActive(false);
			Set(dialogs, "popupPanelRoot", panel.transform);
			Set(dialogs, "titleLabel", Ui(panel, "Title").AddComponent<Text>());
			Set(dialogs, "messageLabel", Ui(panel, "Message").AddComponent<Text>());
			// Field names are built by joining strings: "primary" gives the fields primaryButton
			// and primaryButtonText, the button holding a child named "Text".
			foreach (string b in new[] { "primary", "secondary", "tertiary" }) {
				Button button = Set(dialogs, b + "Button", Ui(panel, b + "Button").AddComponent<Button>());
				Set(dialogs, b + "ButtonText", Ui(button.gameObject, "Text").AddComponent<Text>());
			}

			// The busy spinner.
			LoadingSpinner spinner = Ui(go, "Spinner").AddComponent<LoadingSpinner>();
			// The spinner's parts are children of its own UI object, filled into its private
			// fields by name.
			Set(spinner, "canvas", spinner.gameObject.AddComponent<Canvas>());
			Set(spinner, "innerSpinner", Ui(spinner.gameObject, "Inner").transform);
			Set(spinner, "progressIndicator", Ui(spinner.gameObject, "Outer").AddComponent<Image>());
			Set(spinner, "label", Ui(spinner.gameObject, "Label").AddComponent<Text>());

			// The pause menu: every part under its root; the buttons call the menu as their click events do.
			PauseMenu pause = Ui(go, "PauseMenu").AddComponent<PauseMenu>();
			// uiRoot is set first, so the loop below skips it (it is no longer null) and puts
			// every other part under it.
			GameObject root = Set(pause, "uiRoot", Ui(pause.gameObject, "Root"));
			// For each private instance field of PauseMenu that is still null, holds a
			// UnityEngine.Object type and is not the SignInForm, a UI child named after the field
			// is made under root; a GameObject field gets that child itself, any other type gets a
			// new component of that type on it.
			foreach (FieldInfo f in typeof(PauseMenu).GetFields(BindingFlags.Instance | BindingFlags.NonPublic))
				if (f.GetValue(pause) == null && f.FieldType != typeof(SignInForm) && typeof(Object).IsAssignableFrom(f.FieldType)) {
					GameObject part = Ui(root, f.Name);
					f.SetValue(pause, f.FieldType == typeof(GameObject) ? (object)part : part.AddComponent(f.FieldType));
				}
			// Resume and Contact Developers are not kept in fields; they exist only as buttons
			// wired to the menu's methods.
			UiButton(root, "Resume", pause.Hide);
			UiButton(root, "Contact Developers", pause.ContactDevelopers);
			// These reads must come after the loop, which made the buttons and toggles; Label
			// finds no TextMesh on a UI control, so it adds a UI Text child with the caption.
			Label(Get<Button>(pause, "titleMenuButton"), "Title Menu").onClick.AddListener(pause.ReturnToTitleMenu);
			Label(Get<Button>(pause, "quitButton"), "Quit").onClick.AddListener(pause.Quit);
			Label(Get<Button>(pause, "logInButton"), "Log In").onClick.AddListener(pause.Login);
			Label(Get<Button>(pause, "logOutButton"), "Log Out").onClick.AddListener(pause.LogOut);
			Label(Get<Toggle>(pause, "soundsToggle"), "Sounds").onValueChanged.AddListener(pause.SoundsOn);
			Label(Get<Toggle>(pause, "musicToggle"), "Music").onValueChanged.AddListener(pause.MusicOn);
			Label(Get<Toggle>(pause, "replaysToggle"), "Replays").onValueChanged.AddListener(pause.ReplaysOn);
			Label(Get<Toggle>(pause, "combatInfoToggle"), "Combat Info").onValueChanged.AddListener(pause.SetCombatInfoVisibility);
			Label(Get<Toggle>(pause, "aiCheatToggle"), "AI").onValueChanged.AddListener(pause.ToggleAI);
			Label(Get<Button>(pause, "winFightButton"), "Win Fight").onClick.AddListener(pause.WinFight);
			// syncButton and resendVerificationButton are GameObject fields, so the loop gave them
			// bare objects; the Button is added here before labelling and wiring.
			Label(Get<GameObject>(pause, "syncButton").AddComponent<Button>(), "Sync").onClick.AddListener(pause.Sync);
			Label(Get<GameObject>(pause, "resendVerificationButton").AddComponent<Button>(), "Resend Verification Email").onClick.AddListener(pause.ResendVerificationEmail);

			// The sign-in form (opened by the pause menu's "Log In" and by the prompters): email, password and its buttons.
			SignInForm signIn = Ui(go, "SignInForm").AddComponent<SignInForm>();
			// The form is a separate UI object under Game, not under the pause menu's root, and
			// starts inactive.
			signIn.gameObject.SetActive(false);
			// The loop above skipped the SignInForm field, so it is filled here with this form.
			Set(pause, "signInForm", signIn);
			Set(signIn, "emailField", Ui(signIn.gameObject, "Email").AddComponent<InputField>());
			Set(signIn, "passwordField", Ui(signIn.gameObject, "Password").AddComponent<InputField>());
			UiButton(signIn.gameObject, "Sign In", signIn.SignIn);
			UiButton(signIn.gameObject, "Create Account", signIn.CreateAccount);
			UiButton(signIn.gameObject, "Connect with Facebook", signIn.ConnectWithFacebook);
			UiButton(signIn.gameObject, "Forgot Password", signIn.ForgotPassword);
			UiButton(signIn.gameObject, "Privacy Policy", signIn.ShowPrivacyPolicy);
			UiButton(signIn.gameObject, "Close", signIn.Close);

			// Asks for the password again when the server no longer takes the account's token; hidden until then.
			ReEnterCredentialsView reEnter = Ui(go, "ReEnterCredentials").AddComponent<ReEnterCredentialsView>();
			// This view's fields carry a leading underscore; its canvas starts disabled and its
			// root inactive.
			Set(reEnter, "_canvas", reEnter.gameObject.AddComponent<Canvas>()).enabled = false;
			GameObject reRoot = Set(reEnter, "_root", Ui(reEnter.gameObject, "Root"));
			reRoot.SetActive(false);
			Set(reEnter, "_emailField", Ui(reRoot, "Email").AddComponent<InputField>());
			Set(reEnter, "_passwordField", Ui(reRoot, "Password").AddComponent<InputField>());
			UiButton(reRoot, "Sign In", reEnter.SignIn);
			UiButton(reRoot, "Forgot Password", reEnter.ForgotPassword);
			UiButton(reRoot, "Close", reEnter.Close);

			// The priority messages from the server, shown on top at home; the view loads web images through the file service.
			go.AddComponent<FileService>();
			// The manager, its canvas and its view are filled in by field name; the view's fields
			// are set on the view component, not on the manager.
			PriorityMessageManager messages = Ui(go, "PriorityMessages").AddComponent<PriorityMessageManager>();
			Set(messages, "canvas", messages.gameObject.AddComponent<Canvas>());
			// Set returns the new view, so the following lines can fill the view's own fields.
			PriorityMessageView view = Set(messages, "view", Ui(messages.gameObject, "MessageView").AddComponent<PriorityMessageView>());
			Set(view, "titleLabel", Ui(view.gameObject, "Title").AddComponent<Text>());
			Set(view, "messageLabel", Ui(view.gameObject, "Message").AddComponent<Text>());
			Set(view, "image", Ui(view.gameObject, "Image").AddComponent<RawImage>());
			// The action button is given an empty caption.
			Set(view, "actionButton", Label(Ui(view.gameObject, "Action").AddComponent<Button>(), "")).onClick.AddListener(view.Action);
			// Next and Previous call the manager, while Action and Close call the view.
			Set(view, "nextButton", Label(Ui(view.gameObject, "Next").AddComponent<Button>(), "Next")).onClick.AddListener(messages.NextMessage);
			Set(view, "previousButton", Label(Ui(view.gameObject, "Previous").AddComponent<Button>(), "Previous")).onClick.AddListener(messages.PreviousMessage);
			UiButton(view.gameObject, "Close", view.Close);
		});
		// The returned Game is the component added inside the callback.
		return game;
	}

	/// <summary>The title menu: title, play, stats, character creation (clan, first perk, final page, name) and store pages.</summary>
	public static void BuildMainMenu() {
		// The "MainCamera" tag lets Camera.main find this camera, and TouchToMouseEvent is pointed
		// at it.
		GameObject cam = new GameObject("MenuCamera");
		cam.tag = "MainCamera";
		Camera menuCamera = cam.AddComponent<Camera>();
		cam.AddComponent<TouchToMouseEvent>().touchCamera = menuCamera;

		// Behind the menu a second camera flies through the scenery shots; a shot outside its list joins at its Start.
		CameraHighlightPosition village = new GameObject("VillageShot").AddComponent<CameraHighlightPosition>();
		// The village shot sits at (0, 0, 200); the scenery camera's list holds only this shot.
		village.transform.position = new Vector3(0, 0, 200);
		MainMenuCamera scenery = new GameObject("SceneryCamera").AddComponent<MainMenuCamera>();
		scenery.gameObject.AddComponent<Camera>();
		scenery.positions = new[] { village };
		CameraHighlightPosition lake = new GameObject("LakeShot").AddComponent<CameraHighlightPosition>();
		lake.transform.position = new Vector3(100, 0, 200);
		lake.time = 6f;

		// Pages are laid out in world space: title at the origin, play 20 below, stats 20 above,
		// and the creation chain along x in steps of 30 (creation 30, perk 60, final 90, name 120,
		// store 150).
		Transform titlePage = Page("TitlePage", 0, 0), playPage = Page("PlayPage", 0, -20), statsPage = Page("StatsPage", 0, 20);
		Transform creationPage = Page("CreationPage", 30, 0), perkPage = Page("PerkPage", 60, 0), finalPage = Page("FinalizePage", 90, 0);
		Transform namePage = Page("NamePage", 120, 0), storePage = Page("StorePage", 150, 0);
		// The menu camera starts 10 units in front of the title page, at (0, 0, -10).
		cam.transform.position = titlePage.position + new Vector3(0, 0, -10);

		// Title page.
		MainMenu menu = new GameObject("MainMenu").AddComponent<MainMenu>();
		menu.menuCamera = menuCamera;
		// An empty array, not null, is given for testObjects.
		menu.testObjects = new GameObject[0];
		menu.newCharacterPosition = creationPage;
		// Button adds the GenericButton, and Move then adds NewGameButton to the same object,
		// aiming the camera at the play page; newGameMenu names the creation page.
		NewGameButton newGame = Move<NewGameButton>(Button<GenericButton>(titlePage, "New Game", 0, 3), cam, playPage);
		newGame.newGameMenu = creationPage;
		menu.soundsButton = Button<GenericButton>(titlePage, "Sounds", -4, 0);
		menu.musicButton = Button<GenericButton>(titlePage, "Music", 4, 0);
		menu.replayToggleButton = Button<GenericButton>(titlePage, "Replays", 0, 0);
		menu.showAchievementsButton = Button<GenericButton>(titlePage, "Achievements", -4, -2);
		menu.showLeaderboardsButton = Button<GenericButton>(titlePage, "Leaderboards", 4, -2);
		menu.weblinkButton = Button<GenericButton>(titlePage, "Website", 0, -4);
		// The stats button is kept so the stats display can use it as initButton below.
		GenericButton statsButton = Button<GenericButton>(titlePage, "Stats", 0, -2);
		Move<MoveCameraFrontButton>(statsButton, cam, statsPage);
		// The message-of-the-day board beside the title: the server's messages, paged, with a link to open.
		ServerMessage messageBoard = Point(titlePage, "MessageBoard", -8, 3).gameObject.AddComponent<ServerMessage>();
		messageBoard.background = messageBoard.gameObject.AddComponent<MeshRenderer>();
		messageBoard.textObject = TextAt(messageBoard.transform, "MessageText", 0, 0);
		messageBoard.previousButton = Button<GenericButton>(messageBoard.transform, "Previous", -2, -1);
		messageBoard.actionButton = Button<GenericButton>(messageBoard.transform, "Open", 0, -1);
		messageBoard.nextButton = Button<GenericButton>(messageBoard.transform, "Next", 2, -1);

		// Play page (a living character): continue it, or make a new one.
		GenericButton continueButton = Button<GenericButton>(playPage, "Continue", 0, 2);
		// MainMenu keeps the continue button as a GameObject, not as the component.
		menu.continueButton = continueButton.gameObject;
		Move<MoveCameraFrontButton>(Button<GenericButton>(playPage, "New Character", 0, 0), cam, creationPage);
		Move<MoveCameraFrontButton>(Button<GenericButton>(playPage, "Back", 0, -3), cam, titlePage);
		CharacterFactory factory = new GameObject("CharacterFactory").AddComponent<CharacterFactory>();
		// Both character prefabs are the same Warrior model.
		factory.baseCharacterPrefab = factory.baseFemaleCharacterPrefab = Resources.Load<GameObject>("CharacterModels/Warrior");
		// The card sits at (5, 0) on the play page, which is (5, -20, 0) in the world; its pose
		// and item points are relative to the card.
		PreviousCharacterView card = Point(playPage, "CharacterCard", 5, 0).gameObject.AddComponent<PreviousCharacterView>();
		card.warriorPos = Point(card.transform, "Pose", 0, -3);
		card.shieldPos = Point(card.transform, "Shield", -1, -2);
		card.weaponPos = Point(card.transform, "Weapon", 1, -2);
		card.nameTextObject = TextAt(card.transform, "CharacterName", 0, 3);
		card.statsObject = TextAt(card.transform, "CharacterStats", 0, 2);

		// Stats page.
		MainMenuStatDisplay stats = statsPage.gameObject.AddComponent<MainMenuStatDisplay>();
		// Stat names and values are two TextMesh columns 6 units apart.
		stats.columns = new[] { TextAt(statsPage, "StatNames", -3, 3), TextAt(statsPage, "StatValues", 3, 3) };
		stats.initButton = statsButton;
		Move<MoveCameraFrontButton>(Button<GenericButton>(statsPage, "Back", 0, -4), cam, titlePage);
		// The game's own leaderboard beside the stats, one category at a time.
		CustomLeaderboardView leaderboard = Point(statsPage, "LeaderboardBoard", 7, 0).gameObject.AddComponent<CustomLeaderboardView>();
		leaderboard.titleObj = TextAt(leaderboard.transform, "LeaderboardTitle", 0, 4);
		leaderboard.textObj = TextAt(leaderboard.transform, "LeaderboardText", 0, 3);
		leaderboard.categoryButtonTotal = Button<GenericButton>(leaderboard.transform, "Total", -1, -2);
		leaderboard.categoryButtonCharacter = Button<GenericButton>(leaderboard.transform, "Character", 1, -2);
		leaderboard.categoryButtonDeath = Button<GenericButton>(leaderboard.transform, "Death", -1, -3);
		leaderboard.categoryButtonWin = Button<GenericButton>(leaderboard.transform, "Win", 1, -3);

		// Character creation: clan, religion and personality columns.
		CharacterCreation creation = creationPage.gameObject.AddComponent<CharacterCreation>();
		// The perk button prefab is built from perkButtonJson and used only through its PerkButton
		// component.
		creation.perkButtonPrefab = AssetJson.BuildPrefab(JObject.Parse(perkButtonJson), "PerkButton").GetComponent<PerkButton>();
		creation.clanButtonPos = Point(creationPage, "Clans", -9, 4);
		creation.religionButtonPos = Point(creationPage, "Religions", -4, 4);
		creation.personalityButtonPos = Point(creationPage, "Personalities", 1, 4);
		creation.clanDesc = TextAt(creationPage, "ClanDescription", -9, -2);
		creation.religionDesc = TextAt(creationPage, "ReligionDescription", -4, -2);
		creation.personlityDesc = TextAt(creationPage, "PersonalityDescription", 6, 4);
		creation.lockedPersonalityObject = Point(creationPage, "PersonalityLock", 6, 1).gameObject;
		creation.lockedPersonalityText = TextAt(creation.lockedPersonalityObject.transform, "LockText", 0, 0);
		creation.clanRenderer = Point(creationPage, "ClanBanner", -9, 5).gameObject.AddComponent<MeshRenderer>();
		creation.clanMatEagle = Resources.Load<Material>("Materials/banner_eagle");
		creation.clanMatElk = Resources.Load<Material>("Materials/banner_elk");
		creation.clanMatBear = Resources.Load<Material>("Materials/banner_bear");
		creation.clanMatClanless = Resources.Load<Material>("Materials/banner_clanless");
		// The church and grove objects share the spot (-4, 5).
		creation.religionObjChristian = Point(creationPage, "Church", -4, 5).gameObject;
		creation.religionObjPagan = Point(creationPage, "Grove", -4, 5).gameObject;
		creation.toFirstPerkButton = Button<GenericButton>(creationPage, "Next", 8, -4);
		// The camera goes to a point 2.5 units up on the perk page, not to the page itself.
		Move<MoveCameraFrontButton>(creation.toFirstPerkButton, cam, Point(perkPage, "View", 0, 2.5f));
		Move<MoveCameraFrontButton>(Button<GenericButton>(creationPage, "Back", 8, -5), cam, titlePage);

		// The first perk.
		PerkSelectionMenu perks = perkPage.gameObject.AddComponent<PerkSelectionMenu>();
		perks.creationManager = creation;
		// number is set to 1 for the first perk menu.
		perks.number = 1;
		perks.titleObject = TextAt(perkPage, "PerkTitle", -3, 5);
		perks.descObject = TextAt(perkPage, "PerkDescription", 4, 3);
		perks.perkButtonsPos = Point(perkPage, "PerkList", -6, 0);
		// The drag area's height on this page is 8.
		perks.dragArea = Drag(perkPage, perks.perkButtonsPos, 8);
		perks.lockedPerkObject = Point(perkPage, "PerkLock", 4, -2).gameObject;
		perks.lockedPerkText = TextAt(perks.lockedPerkObject.transform, "LockText", 0, 0);
		perks.nextButton = Button<GenericButton>(perkPage, "Next", 8, -2);
		Move<MoveCameraFrontButton>(perks.nextButton, cam, finalPage);
		perks.backButton = Button<GenericButton>(perkPage, "Back", 8, -3);
		Move<MoveCameraFrontButton>(perks.backButton, cam, creationPage);
		creation.firstPerkSelectionMenu = perks;

		// The final page: gender, name, start level, reused equipment, the perks and the price.
		FinalizeCharacter final = finalPage.gameObject.AddComponent<FinalizeCharacter>();
		creation.finalizationMenu = final;
		final.creationManager = creation;
		// The final page gets the perk menu's Next button in its activateButtons.
		final.activateButtons = new[] { perks.nextButton };
		final.genderButton = Button<GenericButton>(finalPage, "Gender", -4, 4);
		final.nameMesh = TextAt(finalPage, "Name", 0, 4);
		final.switchNameButton = Button<GenericButton>(finalPage, "Change Name", 4, 4);
		Move<MoveCameraFrontButton>(final.switchNameButton, cam, namePage);
		final.randomNameButton = Button<GenericButton>(finalPage, "Random Name", 8, 4);
		final.levelTextObject = TextAt(finalPage, "Level", 0, 2);
		final.levelMinusButton = Label(Button<GenericButton>(finalPage, "LevelDown", -2, 2), "-");
		final.levelAddButton = Label(Button<GenericButton>(finalPage, "LevelUp", 2, 2), "+");
		final.reuseEquipmentButton = Button<GenericButton>(finalPage, "Reuse Equipment", 6, 2);
		final.reuseEquipmentCheckmark = Point(final.reuseEquipmentButton.transform, "Checkmark", -1, 0).gameObject;
		final.perkButtonsPos = Point(finalPage, "PerkList", -6, 0);
		// The drag area on the final page sits at height 1.5 for its shorter list.
		final.dragArea = Drag(finalPage, final.perkButtonsPos, 1.5f);
		final.descObject = TextAt(finalPage, "PerkDescription", 2, 0);
		// Both price displays go to CharacterCreation, one on the creation page and one on the
		// final page.
		creation.priceDisplays = new[] { TextAt(creationPage, "Price", 6, -4), TextAt(finalPage, "Price", 4, -3) };
		// A single Start button is shared by FinalizeCharacter and CharacterCreation.
		final.startGameButton = creation.startGameButton = Button<GenericButton>(finalPage, "Start", 8, -4);
		Move<MoveCameraFrontButton>(Button<GenericButton>(finalPage, "Back", 8, -5), cam, creation.toFirstPerkButton.GetComponent<MoveCameraFrontButton>().target);
		// The store page: the store screen (its prefab) seen and tapped through the menu camera, on its epic page;
		// its way back, and the return after a purchase, lead to the final page.
		GameObject store = Object.Instantiate(Resources.Load<GameObject>("Store"), storePage.position, Quaternion.identity);
		// Its child "View" is deactivated.
		store.transform.Find("View").gameObject.SetActive(false);
		// Passing true includes inactive children, so every camera mover in the store drives the
		// menu camera.
		foreach (MoveCameraFrontButton move in store.GetComponentsInChildren<MoveCameraFrontButton>(true)) move.moveObject = cam;
		// A chained assignment: both the store's dummyBackButton and its EpicPage/Back mover get
		// the final page as their target; Find throws later if either path is absent, since its
		// null result is dereferenced.
		store.GetComponent<StoreInstanceManager>().dummyBackButton.target = store.transform.Find("EpicPage/Back").GetComponent<MoveCameraFrontButton>().target = finalPage;
		// This button is made bare, outside the pages, without the collider and label that Button
		// gives, and moves the camera to the store's EpicPage.
		final.dummyStoreButton = Move<MoveCameraFrontButton>(new GameObject("ToStore").AddComponent<GenericButton>(), cam, store.transform.Find("EpicPage"));

		// The name keyboard.
		NameChangeMenu names = namePage.gameObject.AddComponent<NameChangeMenu>();
		final.nameMenu = names;
		names.creationManager = creation;
		names.nameObject = TextAt(namePage, "Name", 0, 4);
		// One key per letter A to Z.
		names.keyButtons = new KeyboardButton[26];
		for (int i = 0; i < 26; i++) {
			string letter = ((char)('A' + i)).ToString();
			// Keys fill rows of 10: x = -9 + 2·column gives -9 to 9, and y = 2 - 2·row gives 2, 0,
			// -2; for example i = 12 ("M") lands at (-5, 0), and the third row holds only U to Z.
			names.keyButtons[i] = Button<KeyboardButton>(namePage, letter, -9 + 2 * (i % 10), 2 - 2 * (i / 10));
			// Enum.Parse turns the letter into the KeyCode of the same name, "A" becoming
			// KeyCode.A.
			names.keyButtons[i].key = (KeyCode)Enum.Parse(typeof(KeyCode), letter);
		}
		// Label replaces the TextMesh caption "Backspace" with "<-"; at (9, -2) it sits right of
		// the short third row.
		names.backspace = Label(Button<GenericButton>(namePage, "Backspace", 9, -2), "<-");
		names.okButton = Button<GenericButton>(namePage, "OK", 8, -4);
		Move<MoveCameraFrontButton>(names.okButton, cam, finalPage);
		// The name page's OK button is also the final page's deactivateButton.
		final.deactivateButton = names.okButton;
		names.cancelButton = Button<GenericButton>(namePage, "Cancel", 8, -5);
		Move<MoveCameraFrontButton>(names.cancelButton, cam, finalPage);
	}

	// A perk button: a box with its label.
	const string perkButtonJson = @"{""name"":""PerkButton"",""components"":[{""type"":""MeshFilter""},{""type"":""MeshRenderer""},
		{""type"":""BoxCollider"",""fields"":{""size"":{""x"":4,""y"":0.9,""z"":0.2}}},{""type"":""PerkButton"",""fields"":{""textObject"":{""$ref"":""Label""}}}],
		""children"":[{""name"":""Label"",""components"":[{""type"":""TextMesh""}]}]}";

	/// <summary>
	/// A page has no parent, and its position is a world position with z = 0.
	/// </summary>
	static Transform Page(string name, float x, float y) {
		Transform page = new GameObject(name).transform;
		page.position = new Vector3(x, y, 0);
		return page;
	}

	/// <summary>
	/// The position is local, so a point moves with its parent page or object.
	/// </summary>
	static Transform Point(Transform parent, string name, float x, float y) {
		Transform point = new GameObject(name).transform;
		point.parent = parent;
		point.localPosition = new Vector3(x, y, 0);
		return point;
	}

	static TextMesh TextAt(Transform parent, string name, float x, float y) {
		return Point(parent, name, x, y).gameObject.AddComponent<TextMesh>();
	}

	// A 3D button: a box collider, the button script and a label.
	static T Button<T>(Transform parent, string name, float x, float y) where T : MonoBehaviour {
		Transform t = Point(parent, name, x, y);
		// The collider is 1.8 × 0.9 × 0.2, and the caption is the object's own name.
		t.gameObject.AddComponent<BoxCollider>().size = new Vector3(1.8f, 0.9f, 0.2f);
		TextAt(t, "Label", 0, 0).text = name;
		// The button script is added last, after its collider and label exist.
		return t.gameObject.AddComponent<T>();
	}

	static T Label<T>(T button, string label) where T : Component {
		// A 3D button has a TextMesh child made by Button, which is re-captioned; a UI control has
		// none, so a UI Text child named "Text" is added instead.
		TextMesh mesh = button.GetComponentInChildren<TextMesh>();
		if (mesh != null) mesh.text = label;
		else Ui(button.gameObject, "Text").AddComponent<Text>().text = label;
		return button;
	}

	// The button also moves the menu camera to a page.
	static T Move<T>(Component button, GameObject cam, Transform target) where T : MoveCameraFrontButton {
		// The mover is added to the button's own object and always drives the given camera toward
		// target.
		T move = button.gameObject.AddComponent<T>();
		move.moveObject = cam;
		move.target = target;
		return move;
	}

	// A drag area behind a perk list; the list follows it. Its height puts the top of the usual list (17 first perks,
	// 4 perks on the final page) near the top of the page.
	static DragArea Drag(Transform page, Transform list, float y) {
		// The area sits at x = -6, the same x as the perk lists, with a thin 4 × 1 collider; the
		// list gets a FollowTarget that the area drives.
		DragArea drag = Point(page, "DragArea", -6, y).gameObject.AddComponent<DragArea>();
		drag.gameObject.AddComponent<BoxCollider>().size = new Vector3(4, 1, 0.1f);
		drag.follower = list.gameObject.AddComponent<FollowTarget>();
		return drag;
	}

	static GameObject Ui(GameObject parent, string name) {
		// The RectTransform is made with the object, and SetParent(…, false) keeps its local
		// values instead of the world placement.
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go;
	}

	static void UiButton(GameObject parent, string label, UnityEngine.Events.UnityAction click) {
		// The label serves as both the object name and the caption.
		Label(Ui(parent, label).AddComponent<Button>(), label).onClick.AddListener(click);
	}

	// A private [SerializeField] the scene file would fill.
	static T Set<T>(object target, string field, T value) {
		// Only non-public instance fields declared on the object's own type are found; a
		// misspelled name makes GetField return null and the call throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		return value;
	}

	static T Get<T>(object target, string field) {
		// The cast throws if the field's value is not of type T.
		return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
	}
}
