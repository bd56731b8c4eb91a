// The "Funeral-1" scene, as the host builds it: the funeral of the player's dead character (posed by the
// CharacterFactory, its arms beside it) and the graveyard board with its clan buttons.
using UnityEngine;

public static class FuneralScene {
	/// <summary>
	/// Game and AdventureManager are made only when missing, and both are kept across scene loads.
	/// The board, camera and funeral objects are created anew on each call.
	/// </summary>
	public static void Build() {
		if (Game.Instance == null)
			Object.DontDestroyOnLoad(new GameObject("Game").AddComponent<Game>().gameObject);
		// A manager made here gets none of the textures that HomeScene assigns when it creates
		// one.
		if (AdventureManager.Instance == null)
			Object.DontDestroyOnLoad(new GameObject("AdventureManager").AddComponent<AdventureManager>().gameObject);

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.AddComponent<Camera>();
		// The touch component is added without a touchCamera assigned.
		cam.AddComponent<TouchToMouseEvent>();
		CharacterFactory factory = new GameObject("CharacterFactory").AddComponent<CharacterFactory>();
		// Male and female characters share one warrior model here.
		factory.baseCharacterPrefab = factory.baseFemaleCharacterPrefab = Resources.Load<GameObject>("CharacterModels/Warrior");

		Funeral funeral = new GameObject("Funeral").AddComponent<Funeral>();
		funeral.textBg = Resources.Load<Texture>("textBg");
		// Place positions each spot in world space. Because the Funeral object is at the origin,
		// these values are also their local offsets.
		funeral.mainCamPos = Place(funeral, "MainCamPos", new Vector3(0, 3, -8));
		funeral.characterCamPos = Place(funeral, "CharacterCamPos", new Vector3(0, 1.5f, -3));
		funeral.warriorPos = Place(funeral, "WarriorPos", Vector3.zero);
		funeral.weaponPos = Place(funeral, "WeaponPos", new Vector3(0.5f, 0, 0));
		funeral.weaponPosAlt = Place(funeral, "WeaponPosAlt", new Vector3(0.7f, 0, 0));
		funeral.shieldPos = Place(funeral, "ShieldPos", new Vector3(-0.5f, 0, 0));
		funeral.nameTextObject = Text(funeral.gameObject, "Name");
		funeral.characterViewStatsObject = Text(funeral.gameObject, "Stats");
		funeral.screenshotDecorations = new GameObject("ScreenshotDecorations");
		// The decorations holder is parented under the funeral and starts inactive.
		funeral.screenshotDecorations.transform.parent = funeral.transform;
		funeral.screenshotDecorations.SetActive(false);

		GameObject board = new GameObject("Graveyard");
		board.transform.position = new Vector3(0, 2, 2);
		GraveyardView view = board.AddComponent<GraveyardView>();
		view.titleObj = Text(board, "Title");
		view.titleObj.text = "Best Characters";
		view.textObj = Text(board, "List");
		// Buttons are spaced one unit apart on x, from -2 to 2, at local y -1. With the board at
		// (0, 2, 2), they sit at world y 1.
		view.allButton = Button(board, "All", -2);
		view.elkButton = Button(board, "Elk", -1);
		view.eagleButton = Button(board, "Eagle", 0);
		view.bearButton = Button(board, "Bear", 1);
		view.clanlessButton = Button(board, "Clanless", 2);
		// Each board button also takes the funeral back to the character view.
		funeral.backToMainButtons = new[] { view.allButton, view.elkButton, view.eagleButton, view.bearButton, view.clanlessButton };
	}

	/// <summary>
	/// Parents first and then sets the world position. The spot therefore lands exactly at the
	/// given point, whatever the funeral's transform.
	/// </summary>
	static Transform Place(Funeral funeral, string name, Vector3 position) {
		Transform t = new GameObject(name).transform;
		t.parent = funeral.transform;
		t.position = position;
		return t;
	}

	/// <summary>
	/// The text starts at its parent's origin, because SetParent is called without keeping world
	/// position.
	/// </summary>
	static TextMesh Text(GameObject parent, string name) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		go.AddComponent<MeshRenderer>();
		return go.AddComponent<TextMesh>();
	}

	/// <summary>
	/// Each button has a default BoxCollider at its local spot on the board, which gives the tap
	/// something to hit.
	/// </summary>
	static GenericButton Button(GameObject board, string name, float x) {
		GameObject go = new GameObject(name);
		go.transform.SetParent(board.transform, false);
		go.transform.localPosition = new Vector3(x, -1, 0);
		go.AddComponent<BoxCollider>();
		return go.AddComponent<GenericButton>();
	}
}
