// The "Home" scene, as the host builds it: the objects Home's scripts look up and their serialized references.
// The adventure manager and the game object live across scenes and are made here only when missing.
using System.Reflection;
using UnityEngine;

public static class HomeScene {
	public static void Build() {
		if (Game.Instance == null)
			Object.DontDestroyOnLoad(new GameObject("Game").AddComponent<Game>().gameObject);
		if (AdventureManager.Instance == null) {
			AdventureManager manager = new GameObject("AdventureManager").AddComponent<AdventureManager>();
			manager.background = Resources.Load<Texture>("AdventureScreens/background");
			manager.agingScreenImage = Resources.Load<Texture>("AdventureScreens/aging");
			manager.previewImage = Resources.Load<Texture>("AdventureScreens/preview");
			manager.whiteImage = Resources.Load<Texture>("AdventureScreens/white");
			manager.topOrnament = Resources.Load<Texture>("AdventureScreens/ornament");
			manager.characterButtonStyle = new GUIStyle();
		}

		// The ground, on a layer the home's void check sees.
		GameObject ground = Box("Ground");
		ground.layer = 8;
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(100, 1, 100);

		// Cameras: the world camera with its three modes.
		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(0, 10, -10);
		cam.AddComponent<Camera>();
		CameraController cameraController = cam.AddComponent<CameraController>();
		cam.AddComponent<CameraCharacterZoom>().enabled = false;
		cam.AddComponent<CameraFollowCharacter>().enabled = false;
		CameraTopView topView = cam.AddComponent<CameraTopView>();
		topView.ground = ground.GetComponent<Collider>();
		topView.minPos = new Vector2(-40, -40);
		topView.maxPos = new Vector2(40, 40);

		// The slots where adventure givers stand.
		GameObject slots = new GameObject("AdventureEntryPointSlots");
		TransformArray slotArray = slots.AddComponent<TransformArray>();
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
		home.saunaObject = Box("Sauna");
		home.saunaObject.transform.position = new Vector3(8, 0.5f, -4);
		HomeUpgrade upgrade = homeObject.AddComponent<HomeUpgrade>();
		Transform[] buildingSlots = new Transform[9];
		for (int i = 0; i < buildingSlots.Length; i++) {
			buildingSlots[i] = new GameObject("BuildingSlot" + i).transform;
			buildingSlots[i].parent = homeObject.transform;
			buildingSlots[i].position = new Vector3(-12 + 3 * i, 0, -8);
		}
		SetField(upgrade, "buildingSlotPositions", buildingSlots);

		// The player's character.
		PlayerController controller = new GameObject("PlayerController").AddComponent<PlayerController>();
		GameObject character = new GameObject("PlayerCharacter");
		character.transform.parent = controller.transform;
		character.AddComponent<CharacterController>();
		Animation animation = character.AddComponent<Animation>();
		CharacterMover mover = character.AddComponent<CharacterMover>();
		mover.speed = 3;
		mover.walkAnimation = Clip("walk");
		mover.runAnimation = Clip("run");
		mover.idleAnimation = Clip("idle");
		foreach (AnimationClip clip in new[] { mover.walkAnimation, mover.runAnimation, mover.idleAnimation })
			animation.AddClip(clip, clip.name);
		Warrior warrior = character.AddComponent<Warrior>();
		warrior.enabled = false;
		warrior.characterData = Player.GetCharacterData();
		controller.character = mover;
		controller.combatController = warrior;

		// The HUD, seen through its own camera.
		GameObject guiObject = new GameObject("HomeGUI");
		HomeGUI gui = guiObject.AddComponent<HomeGUI>();
		gui.guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		gui.guiCamera.orthographic = true;
		gui.guiCamera.transform.parent = guiObject.transform;
		gui.left = Child(guiObject, "Left");
		gui.right = Child(guiObject, "Right");
		gui.guiTouch = guiObject.AddComponent<TouchToMouseEvent>();
		gui.guiTouch.touchCamera = gui.guiCamera;
		gui.mainTouch = cam.AddComponent<TouchToMouseEvent>();
		gui.mainTouch.touchCamera = cam.GetComponent<Camera>();
		gui.cameraController = cameraController;
		gui.silverText = Child(guiObject, "Silver").gameObject.AddComponent<TextMesh>();
		gui.epicText = Child(guiObject, "Epic").gameObject.AddComponent<TextMesh>();
		gui.healthDisplay = Child(guiObject, "Hearts").gameObject.AddComponent<HealthDisplay>();
		gui.healthDisplay.heartPrefab = new GameObject("Heart");
		gui.healthDisplay.heartPrefab.AddComponent<MeshFilter>();
		gui.healthDisplay.heartPrefab.transform.parent = guiObject.transform;
		gui.healthDisplay.heartPrefab.SetActive(false);
		gui.addEpicButton = Button(guiObject, "AddEpic");
		gui.addSilverButton = Button(guiObject, "AddSilver");
		gui.optionsButton = Button(guiObject, "Options");
		gui.customizeButton = Button(guiObject, "Customize");
		gui.viewModeButtonTopView = Button(guiObject, "TopView");
		gui.viewModeButtonFollowMode = Button(guiObject, "FollowMode");
		gui.healButton = Button(guiObject, "Heal");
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

	static Transform Child(GameObject parent, string name) {
		Transform child = new GameObject(name).transform;
		child.parent = parent.transform;
		return child;
	}

	static GenericButton Button(GameObject parent, string name) {
		GameObject button = Box(name);
		button.transform.parent = parent.transform;
		return button.AddComponent<GenericButton>();
	}

	// A private [SerializeField] the scene file would fill.
	static void SetField(object target, string field, object value) {
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
