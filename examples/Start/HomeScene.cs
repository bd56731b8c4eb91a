// The "Home" scene, as the host builds it: the objects Home's scripts look up and their serialized references.
// The adventure manager and the game object live across scenes and are made here only when missing.
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class HomeScene {
	/// <summary>
	/// Builds the home scene in code, creating each object and wiring the references between them.
	/// Only Game and AdventureManager are checked for an existing instance, and only Game is passed
	/// to DontDestroyOnLoad here.
	/// </summary>
	public static void Build() {
		if (Game.Instance == null)
			Object.DontDestroyOnLoad(new GameObject("Game").AddComponent<Game>().gameObject);
		// The screen textures are assigned only to a manager created here. An existing manager
		// keeps whatever it already had.
		if (AdventureManager.Instance == null) {
			AdventureManager manager = new GameObject("AdventureManager").AddComponent<AdventureManager>();
			manager.background = Resources.Load<Texture>("AdventureScreens/background");
			manager.agingScreenImage = Resources.Load<Texture>("AdventureScreens/aging");
			manager.previewImage = Resources.Load<Texture>("AdventureScreens/preview");
			manager.whiteImage = Resources.Load<Texture>("AdventureScreens/white");
			manager.topOrnament = Resources.Load<Texture>("AdventureScreens/ornament");
			manager.characterButtonStyle = new GUIStyle();
		}
		// The prompts to sign in for cloud save and to verify the e-mail address.
		GameObject prompts = new GameObject("AccountPrompts");
		prompts.AddComponent<SignInPromter>();
		prompts.AddComponent<VerifyEmailPrompter>();
		CharacterFactory factory = new GameObject("CharacterFactory").AddComponent<CharacterFactory>();
		// Unlike the fight and funeral scenes, the home loads separate male and female base
		// models.
		factory.baseCharacterPrefab = Resources.Load<GameObject>("CharacterModels/BasicWarrior");
		factory.baseFemaleCharacterPrefab = Resources.Load<GameObject>("CharacterModels/BasicWarriorFemale");

		// The ground, on a layer the home's void check sees.
		GameObject ground = Box("Ground");
		ground.layer = 8;
		// Lowered by half its one-unit thickness, the 100 by 100 ground has its top face at y 0.
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(100, 1, 100);

		// Cameras: the world camera with its three modes.
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 10, -10);
		cam.AddComponent<Camera>();
		// Zoom and follow are added disabled, while top view stays enabled.
		CameraController cameraController = cam.AddComponent<CameraController>();
		cam.AddComponent<CameraCharacterZoom>().enabled = false;
		cam.AddComponent<CameraFollowCharacter>().enabled = false;
		CameraTopView topView = cam.AddComponent<CameraTopView>();
		// The top view's pan limits of ±40 lie inside the ground's ±50 half-extent.
		topView.ground = ground.GetComponent<Collider>();
		topView.minPos = new Vector2(-40, -40);
		topView.maxPos = new Vector2(40, 40);

		// The slots where adventure givers stand.
		GameObject slots = new GameObject("AdventureEntryPointSlots");
		TransformArray slotArray = slots.AddComponent<TransformArray>();
		// Two slots at x = -6 + 12 * i, which gives -6 and 6, both at z 8.
		slotArray.array = new Transform[2];
		for (int i = 0; i < slotArray.array.Length; i++) {
			Transform slot = new GameObject("Slot" + i).transform;
			slot.parent = slots.transform;
			slot.position = new Vector3(-6 + 12 * i, 0, 8);
			slotArray.array[i] = slot;
		}

		// The home: spawn point, sauna and the building slots.
		GameObject homeObject = new GameObject("Home");
		Home home = homeObject.AddComponent<Home>();
		home.playerSpawnPos = new GameObject("PlayerSpawn").transform;
		home.playerSpawnPos.parent = homeObject.transform;
		home.playerSpawnPos.position = new Vector3(0, 1, 0);
		home.saunaObject = Box("Sauna");
		home.saunaObject.transform.position = new Vector3(8, 0.5f, -4);
		// The forwarder on the sauna box targets the Home object.
		home.saunaObject.AddComponent<ActivationForwarder>().target = homeObject;
		HomeUpgrade upgrade = homeObject.AddComponent<HomeUpgrade>();
		// Nine slots at x = -12 + 3 * i run from -12 (i = 0) to 12 (i = 8), all at z -8.
		Transform[] buildingSlots = new Transform[9];
		for (int i = 0; i < buildingSlots.Length; i++) {
			buildingSlots[i] = new GameObject("BuildingSlot" + i).transform;
			buildingSlots[i].parent = homeObject.transform;
			buildingSlots[i].position = new Vector3(-12 + 3 * i, 0, -8);
		}
		// buildingSlotPositions is filled by name through SetField rather than assigned as a
		// public field.
		SetField(upgrade, "buildingSlotPositions", buildingSlots);

		// Templates the scripts copy, kept out of sight under an inactive holder.
		GameObject templates = new GameObject("Templates");
		// Objects parented under this inactive holder are inactive in the hierarchy while their
		// own active flag stays on.
		templates.SetActive(false);

		// Hunting spots and the hunt menu they open: a page of 3D buttons far from the world, seen through its own camera.
		HuntManager hunts = new GameObject("HuntManager").AddComponent<HuntManager>();
		GameObject spot = Box("FishingSpot");
		spot.transform.position = new Vector3(6, 0.5f, 2);
		// HuntSpot attaches the entry point to the existing box, alongside its collider.
		HuntSpot(spot, hunts, HuntId.Fishing);
		// A bear hunt, locked until the player's glory (or epic points) opens it, that costs silver.
		GameObject bearSpot = Box("BearSpot");
		bearSpot.transform.position = new Vector3(10, 0.5f, 2);
		HuntingEntryPoint bear = HuntSpot(bearSpot, hunts, HuntId.Bear);
		bear.requiredGlory = 500;
		bear.costMoney = 20;
		// Lists both spots, fishing first and then bear.
		hunts.entryPointObjects = new[] { spot, bearSpot };
		GameObject menu = new GameObject("HuntMenu");
		// The menu is placed 200 units below the world.
		menu.transform.position = new Vector3(0, -200, 0);
		hunts.menuObject = menu;
		hunts.huntCamera = Child(menu, "HuntCamera").gameObject.AddComponent<Camera>();
		// Both this camera and the world camera carry the MainCamera tag. While the menu stays
		// inactive, its camera is disabled, so Camera.main can only return the world camera.
		hunts.huntCamera.tag = "MainCamera";
		hunts.huntCamera.transform.localPosition = new Vector3(0, 0, -10);
		hunts.huntCamera.gameObject.AddComponent<TouchToMouseEvent>().touchCamera = hunts.huntCamera;
		hunts.titleText = Text(menu, "Title", new Vector3(0, 3, 0));
		hunts.descriptionText = Text(menu, "Description", new Vector3(-3, 1, 0));
		hunts.availableTitle = Text(menu, "Available", new Vector3(3, 2, 0));
		hunts.rewardObjectsPosition = Child(menu, "Rewards");
		hunts.rewardObjectsPosition.localPosition = new Vector3(3, 1, 0);
		// The OK button starts at its rest spot 20 units down, out of the hunt camera's view.
		// okButtonPosition marks where it appears, at -3.5.
		hunts.okButtonRestPosition = Child(menu, "OkRest");
		hunts.okButtonRestPosition.localPosition = new Vector3(0, -20, 0);
		hunts.okButtonPosition = Child(menu, "OkShown");
		hunts.okButtonPosition.localPosition = new Vector3(0, -3.5f, 0);
		// Hunt and Cancel sit on one row at y -3.5. Unlock and Get more sit just above, at -2.5.
		hunts.huntButton = Button(menu, "Hunt", new Vector3(-2, -3.5f, 0), "Hunt!");
		hunts.cancelButton = Button(menu, "Cancel", new Vector3(2, -3.5f, 0), "Cancel");
		hunts.okButton = Button(menu, "OK", new Vector3(0, -20, 0), "OK");
		hunts.unlockButton = Button(menu, "Unlock", new Vector3(-2, -2.5f, 0), "Unlock");
		hunts.getMoreButton = Button(menu, "GetMore", new Vector3(2, -2.5f, 0), "Get more");
		hunts.rewardParticles = menu.AddComponent<ParticleSystem>();
		// The reward row is a template under the inactive holder. Its trophy spot is the row's own
		// transform.
		GameObject row = new GameObject("HuntReward");
		row.transform.parent = templates.transform;
		HuntRewardObject reward = row.AddComponent<HuntRewardObject>();
		reward.titleText = Text(row, "Title", Vector3.zero);
		reward.probabilityText = Text(row, "Chance", new Vector3(2, 0, 0));
		reward.trophySpot = row.transform;
		hunts.huntResultObjectPrefab = row;
		// The menu is built while active and switched off only at the end, so it starts hidden.
		menu.SetActive(false);

		// The adventures drop-down: the customization spot and the guide particle that flies to a picked entry.
		AdventureList list = new GameObject("AdventureList").AddComponent<AdventureList>();
		list.customizationEntry = Box("CustomizeSpot").transform;
		list.customizationEntry.position = new Vector3(-8, 0.5f, -2);
		// The legacy customization screen the spot opens (closed: disabled, as Close leaves it), far from the world: a posed
		// model, icons named by category, its camera and spots.
		GameObject screen = new GameObject("Customization");
		// The customization screen is placed 400 units below the world, away from both the world
		// and the hunt menu.
		screen.transform.position = new Vector3(0, -400, 0);
		Customization customization = screen.AddComponent<Customization>();
		customization.enabled = false;
		// The model is instantiated at the screen's position and then parented. Setting
		// transform.parent keeps its world position, so it stays at the screen's origin.
		customization.character = Object.Instantiate(Resources.Load<GameObject>("CharacterModels/BasicWarrior"), screen.transform.position, Quaternion.identity).GetComponent<Warrior>();
		customization.character.enabled = false;
		customization.character.transform.parent = screen.transform;
		// The icons keep the order of the names, so index i holds the texture loaded for the i-th
		// name.
		customization.categoryIcons = new[] { "weapons", "shields", "hats", "beards", "", "", "necklaces", "bracelets", "", "" }.Select(n => Resources.Load<Texture>("Customization/" + n)).ToArray();
		customization.skinsIcon = Resources.Load<Texture>("Customization/skins");
		customization.customizationCamera = Child(screen, "CustomizationCamera").gameObject.AddComponent<Camera>();
		// GetFields with no flags returns public fields. Each public Transform field gets a new
		// child of the screen named after the field.
		foreach (FieldInfo f in typeof(Customization).GetFields().Where(f => f.FieldType == typeof(Transform)))
			f.SetValue(customization, Child(screen, f.Name));
		list.customizationEntry.gameObject.AddComponent<CustomizationEntry>().customization = customization;
		// Both the screen object and its Customization component start off.
		screen.SetActive(false);
		list.indicator = new GameObject("DirectionIndicator").AddComponent<DirectionIndicator>();
		list.indicator.particles = list.indicator.gameObject.AddComponent<ParticleSystem>();

		// The player's character.
		// It stands on the ground at the spawn point (the controller's feet are one unit below its centre).
		PlayerController controller = new GameObject("PlayerController").AddComponent<PlayerController>();
		GameObject character = new GameObject("PlayerCharacter");
		character.transform.parent = controller.transform;
		controller.transform.position = home.playerSpawnPos.position;
		character.AddComponent<CharacterController>();
		Animation animation = character.AddComponent<Animation>();
		CharacterMover mover = character.AddComponent<CharacterMover>();
		mover.speed = 3;
		// Each clip is an empty AnimationClip created in code. Its name is what AddClip registers
		// it under below.
		mover.walkAnimation = Clip("walk");
		mover.runAnimation = Clip("run");
		mover.idleAnimation = Clip("idle");
		foreach (AnimationClip clip in new[] { mover.walkAnimation, mover.runAnimation, mover.idleAnimation })
			animation.AddClip(clip, clip.name);
		Warrior warrior = character.AddComponent<Warrior>();
		warrior.mainRenderer = character.AddComponent<MeshRenderer>();
		// The Warrior starts disabled, with its data taken from Player.GetCharacterData.
		warrior.enabled = false;
		warrior.characterData = Player.GetCharacterData();
		controller.character = mover;
		controller.combatController = warrior;

		// The HUD, seen through its own camera.
		GameObject guiObject = new GameObject("HomeGUI");
		// The HUD lives 100 units above the world. Its orthographic camera sits 10 units behind
		// it, looking along +z at it.
		guiObject.transform.position = new Vector3(0, 100, 0);
		HomeGUI gui = guiObject.AddComponent<HomeGUI>();
		gui.guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		gui.guiCamera.orthographic = true;
		gui.guiCamera.transform.parent = guiObject.transform;
		gui.guiCamera.transform.localPosition = new Vector3(0, 0, -10);
		gui.left = Child(guiObject, "Left");
		gui.right = Child(guiObject, "Right");
		gui.guiTouch = guiObject.AddComponent<TouchToMouseEvent>();
		gui.guiTouch.touchCamera = gui.guiCamera;
		// Each touch component is given its camera explicitly: the GUI's own camera for the HUD
		// and the world camera for the main view.
		gui.mainTouch = cam.AddComponent<TouchToMouseEvent>();
		gui.mainTouch.touchCamera = cam.GetComponent<Camera>();
		gui.cameraController = cameraController;
		gui.silverText = Child(guiObject, "Silver").gameObject.AddComponent<TextMesh>();
		gui.epicText = Child(guiObject, "Epic").gameObject.AddComponent<TextMesh>();
		gui.healthDisplay = Child(guiObject, "Hearts").gameObject.AddComponent<HealthDisplay>();
		// Empty meshes identified only by name.
		gui.healthDisplay.fullMesh = new Mesh { name = "heart_full" };
		gui.healthDisplay.emptyMesh = new Mesh { name = "heart_empty" };
		// The heart template holds only a MeshFilter and is kept under the inactive Templates
		// holder.
		gui.healthDisplay.heartPrefab = new GameObject("Heart");
		gui.healthDisplay.heartPrefab.AddComponent<MeshFilter>();
		gui.healthDisplay.heartPrefab.transform.parent = templates.transform;
		gui.addEpicButton = Button(guiObject, "AddEpic", new Vector3(3, 4, 0));
		gui.addSilverButton = Button(guiObject, "AddSilver", new Vector3(1, 4, 0));
		gui.optionsButton = Button(guiObject, "Options", new Vector3(-6, 4, 0));
		gui.customizeButton = Button(guiObject, "Customize", new Vector3(-6, -4, 0));
		// The two view-mode buttons share the same spot, (6, -4, 0).
		gui.viewModeButtonTopView = Button(guiObject, "TopView", new Vector3(6, -4, 0));
		gui.viewModeButtonFollowMode = Button(guiObject, "FollowMode", new Vector3(6, -4, 0));
		gui.healButton = Button(guiObject, "Heal", new Vector3(-4, 4, 0));
	}

	static GameObject Box(string name) {
		GameObject box = new GameObject(name);
		box.AddComponent<BoxCollider>();
		return box;
	}

	static AnimationClip Clip(string name) {
		AnimationClip clip = new AnimationClip();
		clip.name = name;
		return clip;
	}

	/// <summary>
	/// Setting transform.parent keeps the child's world position, which is the origin for a new
	/// object. Zeroing localPosition then moves it to the parent's origin.
	/// </summary>
	static Transform Child(GameObject parent, string name) {
		Transform child = new GameObject(name).transform;
		child.parent = parent.transform;
		child.localPosition = Vector3.zero;
		return child;
	}

	/// <summary>
	/// Both materials are loaded from Resources for every spot. The symbol renderer goes on a child
	/// named Symbol.
	/// </summary>
	static HuntingEntryPoint HuntSpot(GameObject spot, HuntManager manager, HuntId id) {
		HuntingEntryPoint entry = spot.AddComponent<HuntingEntryPoint>();
		entry.manager = manager;
		entry.id = id;
		entry.activeMat = Resources.Load<Material>("Hunts/active");
		entry.inactiveMat = Resources.Load<Material>("Hunts/inactive");
		entry.symbolRenderer = Child(spot, "Symbol").gameObject.AddComponent<MeshRenderer>();
		return entry;
	}

	/// <summary>
	/// Unlike the funeral's helper, this one adds no MeshRenderer itself and places the text at the
	/// given local offset.
	/// </summary>
	static TextMesh Text(GameObject parent, string name, Vector3 localPosition) {
		Transform t = Child(parent, name);
		t.localPosition = localPosition;
		return t.gameObject.AddComponent<TextMesh>();
	}

	/// <summary>A 3D button with its label, at the given place on its page.</summary>
	static GenericButton Button(GameObject parent, string name, Vector3 localPosition, string label = null) {
		GenericButton button = Button(parent, name);
		button.transform.localPosition = localPosition;
		// The label is a child text at the button's centre. Passing null leaves the button without
		// one.
		if (label != null)
			Text(button.gameObject, "Label", Vector3.zero).text = label;
		return button;
	}

	/// <summary>
	/// The box is created at the world origin and keeps that position when parented. Its local
	/// offset therefore equals minus the parent's position until the labelled overload sets
	/// localPosition.
	/// </summary>
	static GenericButton Button(GameObject parent, string name) {
		GameObject button = Box(name);
		button.transform.parent = parent.transform;
		return button.AddComponent<GenericButton>();
	}

	// A private [SerializeField] the scene file would fill.
	static void SetField(object target, string field, object value) {
		// GetField searches public and non-public instance fields. An unknown name gives null, and
		// SetValue then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
