// The "Arena" scene, as the host builds it: the objects the fight's scripts look up and their serialized references.
// The fighters come from the CharacterFactory (the warrior prefab and clips in Resources); the input buttons sit
// before the main camera at the screen corners their taps are read from (attack right, shield left).
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the fight scene entirely in code. It creates GameObjects, adds their components and fills
/// their references. Public fields are assigned directly, and the rest go through Set by field
/// name.
/// </summary>
public static class ArenaScene {
	/// <summary>
	/// Only the Game object is checked for an existing instance. Every other object is created anew
	/// on each call, so calling Build twice in one scene yields two of each.
	/// </summary>
	public static void Build() {
		if (Game.Instance == null)
			Object.DontDestroyOnLoad(new GameObject("Game").AddComponent<Game>().gameObject);

		// The ground is a box one unit thick, scaled to 30 by 30 and lowered by half its height.
		// Its top face therefore lies at y = 0: the centre is at -0.5 and half the thickness is
		// 0.5.
		GameObject ground = new GameObject("Ground");
		ground.AddComponent<BoxCollider>();
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.transform.localScale = new Vector3(30, 1, 30);
		// Player one's spot stays at the origin with no rotation. Player two stands 2.5 units
		// along z and is turned 180 degrees about y, so the two start facing each other.
		Transform onePos = new GameObject("PlayerOnePos").transform;
		Transform twoPos = new GameObject("PlayerTwoPos").transform;
		twoPos.position = new Vector3(0, 0, 2.5f);
		twoPos.rotation = Quaternion.Euler(0, 180, 0);
		// The ring's edge: a fall out of it kills (reported by CollisionDeath).
		GameObject edge = new GameObject("RingOut");
		// The trigger sits 5 units below the ground and spans 100 by 100. Since the ground is only
		// 30 by 30, a body falling off any side of the ground passes through it.
		edge.AddComponent<BoxCollider>().isTrigger = true;
		edge.transform.position = new Vector3(0, -5, 0);
		edge.transform.localScale = new Vector3(100, 1, 100);
		edge.AddComponent<CollisionDeath>();

		// The forest clearing, where the fights of choices tagged CombatForest take place.
		CombatLocation forest = new GameObject("Forest").AddComponent<CombatLocation>();
		forest.id = Adventure.Tag.CombatForest;
		forest.transform.position = new Vector3(10, 0, 0);
		// Child parents without keeping world position, so both new spots start at the forest's
		// origin, (10, 0, 0) in world space.
		forest.playerOnePos = Child(forest.gameObject, "PlayerOnePos").transform;
		forest.playerTwoPos = Child(forest.gameObject, "PlayerTwoPos").transform;
		// The main ring's world position (0, 0, 2.5) is used as a local offset. This repeats the
		// ring's layout relative to the forest: player two ends up at (10, 0, 2.5).
		forest.playerTwoPos.localPosition = twoPos.position;
		// Rotation is set in world space. The forest is unrotated, so this equals the same 180
		// degree turn as twoPos.
		forest.playerTwoPos.rotation = twoPos.rotation;
		forest.details = Child(forest.gameObject, "Trees");
		forest.details.SetActive(false);

		CharacterFactory factory = new GameObject("CharacterFactory").AddComponent<CharacterFactory>();
		// Both base prefabs refer to the same loaded warrior model, so every fighter built from
		// either field uses it.
		factory.baseCharacterPrefab = factory.baseFemaleCharacterPrefab = Resources.Load<GameObject>("CharacterModels/Warrior");
		// Each alt and spear field pair is given one shared clip, so both sets play identical
		// guard and attack animations.
		factory.altGuard = factory.spearGuard = Resources.Load<AnimationClip>("Animations/guard");
		factory.altPower = factory.spearPower = Resources.Load<AnimationClip>("Animations/attack_power");
		factory.altFast = factory.spearFast = Resources.Load<AnimationClip>("Animations/attack_fast");
		factory.altCareful = factory.spearCareful = Resources.Load<AnimationClip>("Animations/attack_careful_fast");
		new GameObject("PlayerController").AddComponent<PlayerController>();

		GameObject cam = new GameObject("Main Camera");
		cam.tag = "MainCamera";
		cam.transform.position = new Vector3(4, 2, 1.25f);
		cam.AddComponent<Camera>();
		cam.AddComponent<CombatCamera>();
		cam.AddComponent<WoundFlashEffect>();
		// Apart from orthographic projection, the GUI camera keeps its defaults at the world
		// origin. It is handed to Combat at the end.
		Camera guiCamera = new GameObject("GUICamera").AddComponent<Camera>();
		guiCamera.orthographic = true;

		GameObject hud = new GameObject("HUD");
		CombatStatusDisplayText status = Child(hud, "CombatStatusDisplayText").AddComponent<CombatStatusDisplayText>();
		status.textObject = status.gameObject.AddComponent<TextMesh>();
		status.gameObject.AddComponent<MeshRenderer>();
		// The buttons are children of the main camera at local x 0.6 and -0.6, so they move with
		// the camera and stay on the right and left of its view.
		AttackButton attack = Button<AttackButton>(cam, "AttackButton", 0.6f);
		attack.buttonRenderer = attack.GetComponentInChildren<SpriteRenderer>();
		attack.buttonTransform = attack.transform;
		// These fields are filled by name through Set. The strings must match AttackButton's field
		// names exactly.
		Set(attack, "tired", Child(attack.gameObject, "Tired"));
		Set(attack, "exhausted", Child(attack.gameObject, "Exhausted"));
		ShieldButton shield = Button<ShieldButton>(cam, "ShieldButton", -0.6f);
		shield.buttonRenderer = shield.GetComponentInChildren<SpriteRenderer>();
		shield.buttonTransform = shield.transform;
		shield.low = Child(shield.gameObject, "Low");
		shield.broken = Child(shield.gameObject, "Broken");
		// Unlike the camera buttons, the pause button carries its sprite renderer and collider on
		// its own object rather than on a child.
		PauseButton pause = Child(hud, "PauseButton").AddComponent<PauseButton>();
		pause.buttonRenderer = pause.gameObject.AddComponent<SpriteRenderer>();
		pause.gameObject.AddComponent<BoxCollider>();
		Stamina(hud, "StaminaPlayerOne", true);
		Stamina(hud, "StaminaPlayerTwo", false);
		PerkTimers(hud, "PerkTimersPlayerOne", PerkTimerDisplayManager.WarriorNumber.WarriorOne);
		PerkTimers(hud, "PerkTimersPlayerTwo", PerkTimerDisplayManager.WarriorNumber.WarriorTwo);

		CombatHitDisplay hitDisplay = Child(hud, "CombatHitDisplay").AddComponent<CombatHitDisplay>();
		Set(hitDisplay, "canvasGroup", hitDisplay.gameObject.AddComponent<CanvasGroup>());
		// The loop builds the same tree for each player. Field names are formed by prefixing the
		// player string, for example "playerOne" + "AttackLabel" gives playerOneAttackLabel.
		foreach (string player in new[] { "playerOne", "playerTwo" }) {
			Set(hitDisplay, player + "AttackLabel", Ui<Text>(hitDisplay.gameObject, player + "AttackLabel"));
			Set(hitDisplay, player + "AttackBackground", Ui<Image>(hitDisplay.gameObject, player + "AttackBackground"));
			// The dominance label is created inside the panel rather than directly under the
			// display, so it belongs to the panel's hierarchy.
			GameObject panel = Child(hitDisplay.gameObject, player + "DominancePanel");
			Set(hitDisplay, player + "DominancePanel", panel);
			Set(hitDisplay, player + "DominanceLabel", Ui<Text>(panel, player + "DominanceLabel"));
		}

		CombatSceneNameRenderer sceneName = Child(hud, "CombatSceneNameRenderer").AddComponent<CombatSceneNameRenderer>();
		// The renderer has two CanvasGroups: one on its own object, and one on the Labels child
		// that holds both texts.
		Set(sceneName, "_canvasGroup", sceneName.gameObject.AddComponent<CanvasGroup>());
		sceneName.background = Ui<Image>(sceneName.gameObject, "Background");
		GameObject labels = Child(sceneName.gameObject, "Labels");
		Set(sceneName, "_labelRoot", labels.AddComponent<CanvasGroup>());
		Set(sceneName, "label", Ui<Text>(labels, "SceneName"));
		Set(sceneName, "causeLabel", Ui<Text>(labels, "Cause"));

		StyleRewardManager rewards = Child(hud, "StyleRewardManager").AddComponent<StyleRewardManager>();
		rewards.titlePosition = Child(rewards.gameObject, "Title").transform;
		// The reward template carries only a MeshRenderer and a TextMesh, and is built from JSON
		// rather than as a scene object.
		rewards.rewardObjectPrefab = Prefab(@"{""name"":""Reward"",""components"":[{""type"":""MeshRenderer""},{""type"":""TextMesh""}]}");

		// Combat is created last, once every object it is given already exists. Its positions are
		// the main ring's spots, not the forest's.
		Combat combat = new GameObject("Combat").AddComponent<Combat>();
		combat.playerOnePos = onePos;
		combat.playerTwoPos = twoPos;
		combat.guiCamera = guiCamera;
		combat.statusText = status;
		combat.hitDisplay = hitDisplay;
		combat.sceneNameRenderer = sceneName;
		combat.rewardManager = rewards;
	}

	/// <summary>An input button before the camera, low on the screen at the given side, with its sprite child.</summary>
	static T Button<T>(GameObject cam, string name, float side) where T : MonoBehaviour {
		// The button is placed one unit in front of the camera, 0.35 units below centre, at scale
		// 0.3. The collider goes on the button object and the sprite on a child named Sprite,
		// which callers fetch with GetComponentInChildren.
		GameObject button = Child(cam, name);
		button.transform.localPosition = new Vector3(side, -0.35f, 1f);
		button.transform.localScale = Vector3.one * 0.3f;
		button.AddComponent<BoxCollider>();
		Child(button, "Sprite").AddComponent<SpriteRenderer>();
		return button.AddComponent<T>();
	}

	/// <summary>
	/// Builds one stamina display. It has three bar images and a Status object whose Text label is
	/// also handed over separately. Only the first display gets isPlayerOne true.
	/// </summary>
	static void Stamina(GameObject hud, string name, bool playerOne) {
		StaminaDisplay display = Child(hud, name).AddComponent<StaminaDisplay>();
		Set(display, "isPlayerOne", playerOne);
		Set(display, "barNormal", Ui<Image>(display.gameObject, "Normal"));
		Set(display, "barTired", Ui<Image>(display.gameObject, "Tired"));
		Set(display, "barExhausted", Ui<Image>(display.gameObject, "Exhausted"));
		GameObject statusObject = Child(display.gameObject, "Status");
		Set(display, "statusTextObject", statusObject);
		Set(display, "statusTextLabel", Ui<Text>(statusObject, "Label"));
	}

	static void PerkTimers(GameObject hud, string name, PerkTimerDisplayManager.WarriorNumber warrior) {
		PerkTimerDisplayManager manager = Child(hud, name).AddComponent<PerkTimerDisplayManager>();
		// The warrior number, row spacing and template are all set by name through Set.
		Set(manager, "warriorNumber", warrior);
		Set(manager, "yInterval", 0.3f);
		// Within the JSON, the $ref values name child paths that appear in its children tree:
		// Root, Root/Fill and Root/Text. GetComponent then hands the manager the PerkTimerDisplay
		// component rather than the GameObject.
		Set(manager, "displayPrefab", Prefab(@"{""name"":""PerkTimer"",""components"":[{""type"":""ScreenAnchor""},{""type"":""PerkTimerDisplay"",""fields"":{
			""root"":{""$ref"":""Root""},""fill"":{""$ref"":""Root/Fill""},""text"":{""$ref"":""Root/Text""}}}],
			""children"":[{""name"":""Root"",""children"":[{""name"":""Fill""},{""name"":""Text"",""components"":[{""type"":""MeshRenderer""},{""type"":""TextMesh""}]}]}]}").GetComponent<PerkTimerDisplay>());
	}

	/// <summary>A prefab the scene refers to (a template outside the scene), in the Resources prefab JSON form.</summary>
	static GameObject Prefab(string json) {
		// JObject.Parse throws on malformed JSON before AssetJson builds anything.
		return AssetJson.BuildPrefab(Newtonsoft.Json.Linq.JObject.Parse(json), "Prefab");
	}

	/// <summary>
	/// With worldPositionStays false, the child takes its parent's position, rotation and scale
	/// with a zero local offset.
	/// </summary>
	static GameObject Child(GameObject parent, string name) {
		GameObject child = new GameObject(name);
		child.transform.SetParent(parent.transform, false);
		return child;
	}

	/// <summary>
	/// The GameObject is created with a RectTransform instead of a plain Transform, so the UI
	/// component is added onto a rect-based object.
	/// </summary>
	static T Ui<T>(GameObject parent, string name) where T : Component {
		GameObject go = new GameObject(name, typeof(RectTransform));
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	// A private [SerializeField] the scene file would fill.
	static void Set(object target, string field, object value) {
		// GetField searches public and non-public instance fields. For an unknown name it returns
		// null, and the SetValue call then throws.
		target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
	}
}
