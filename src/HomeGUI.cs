/*
 * Runs the home-screen overlay. It wires button, heal, pause, state-change and home-load events to
 * handlers, and shows or hides the GUI by toggling guiCamera whenever play or pause state changes.
 * In Update it routes touches first to the GUI and then to the player and top-view camera. It also
 * refreshes currency text, the heal button and the heart count every frame, and swaps camera modes
 * through the two view buttons.
 */
using UnityEngine;
using System.Collections.Generic;

public class HomeGUI : MonoBehaviour
{
	public HomeGUI Instance { get; private set; }
	public HealthDisplay healthDisplay;
	public Camera guiCamera;
	/// <summary>
	/// guiTouch is polled while the GUI is shown, mainTouch while it is hidden.
	/// </summary>
	public TouchToMouseEvent guiTouch;
	public TouchToMouseEvent mainTouch;
	public GenericButton addEpicButton;
	public GenericButton addSilverButton;
	public GenericButton optionsButton;
	public GenericButton customizeButton;
	public GenericButton viewModeButtonTopView;
	public GenericButton viewModeButtonFollowMode;
	public GenericButton healButton;
	public CameraController cameraController;
	public TextMesh silverText;
	public TextMesh epicText;
	public Transform left;
	public Transform right;
	public bool isTouched = false;

	private Warrior warrior;
	private ScreenOrientation lastScreenOrientation;

	void OnEnable () 
	{
		// Each button is optional; unassigned ones are skipped here and in OnDisable.
		if (addEpicButton) {
			addEpicButton.OnButtonPress += HandleButtonPress;
		}

		if (addSilverButton) {
			addSilverButton.OnButtonPress += HandleButtonPress;
		}

		if (optionsButton) {
			optionsButton.OnButtonPress += HandleButtonPress;
		}

		if (customizeButton) {
			customizeButton.OnButtonPress += HandleButtonPress;
		}

		if (viewModeButtonTopView) {
			viewModeButtonTopView.OnButtonPress += HandleButtonPress;
		}

		if (viewModeButtonFollowMode) {
			viewModeButtonFollowMode.OnButtonPress += HandleButtonPress;
		}

		if (healButton) {
			healButton.OnButtonPress += HandleButtonPress;
		}

		HealingScreen.OnHeal += OnHeal;
		Home.OnLoadHome += OnLoadHome;

		// GUI & input delegates
		Game.OnPauseGame += OnPause;
		Game.OnStateChange += HandleGameOnStateChange;
	}

	void OnDisable ()
	{
		if (addEpicButton) {
			addEpicButton.OnButtonPress -= HandleButtonPress;
		}

		if (addSilverButton) {
			addSilverButton.OnButtonPress -= HandleButtonPress;
		}

		if (optionsButton) {
			optionsButton.OnButtonPress -= HandleButtonPress;
		}

		if (customizeButton) {
			customizeButton.OnButtonPress -= HandleButtonPress;
		}

		if (viewModeButtonTopView) {
			viewModeButtonTopView.OnButtonPress -= HandleButtonPress;
		}

		if (viewModeButtonFollowMode) {
			viewModeButtonFollowMode.OnButtonPress -= HandleButtonPress;
		}

		if (healButton) {
			healButton.OnButtonPress -= HandleButtonPress;
		}

		HealingScreen.OnHeal -= OnHeal;
		Home.OnLoadHome -= OnLoadHome;

		// GUI & input delegates:
		Game.OnPauseGame -= OnPause;
		Game.OnStateChange -= HandleGameOnStateChange;

		Instance = null;
	}

	void OnLoadHome ()
	{
		bool showCharacterMenuOnComingHomeFromFirstQuest = false;
		// Coming home after the 3rd, 10th or 25th adventure while still holding only the starter
		// sword and shield opens the character menu.
		if (Player.GetCareerData().adventures.Count == 3 || Player.GetCareerData().adventures.Count == 10 || Player.GetCareerData().adventures.Count == 25) {
			List<string> eq = Player.GetCharacterData().selectedEquipment;
			if (eq.Count == 2 && eq.Contains("basicsword") && eq.Contains("basicshield")) {
				showCharacterMenuOnComingHomeFromFirstQuest = true;
			}
		}

		// Wounds take priority: the healing screen opens and the overlay hides.
		if (Player.GetCharacterData().wounds > 0) {
			HealingScreen.Instance.OnPlayerActivate();
			Hide();
		}
		else if (showCharacterMenuOnComingHomeFromFirstQuest) {
			CharacterMenu.Open(Player.GetCareerData(), Player.GetCharacterData(), OnReturnFromCharacterMenu, false, null);
			Hide();
		}
	}

	void Awake ()
	{
		Instance = this;
	}

	void Start ()
	{
		SetEdgePosition();
		// Init runs 0.1 seconds later and reads PlayerController.Instance for the warrior.
		Invoke("Init", 0.1f);

		if (Region.current != RegionId.Home) {
			viewModeButtonFollowMode.gameObject.SetActive(false);
			viewModeButtonTopView.gameObject.SetActive(false);
		}
	}

	void SetEdgePosition ()
	{
		// The orientation is recorded so Update reruns this on rotation. The edges sit at ±aspect
		// × orthographicSize, the half-width of the orthographic view: 1920×1080 with size 5 gives
		// ±8.89.
		lastScreenOrientation = Screen.orientation;

		// Idea: http://forum.unity3d.com/archive/index.php/t-921913.html
		left.localPosition = -Vector3.right * (1f * Screen.width / (1f * Screen.height)) * guiCamera.orthographicSize;
		right.localPosition = Vector3.right * (1f * Screen.width / (1f * Screen.height)) * guiCamera.orthographicSize;
	}

	public void Show ()
	{
		// Whether guiCamera is enabled doubles as the visibility flag that Update and AutoShowHide
		// test.
		guiCamera.enabled = true;
	}

	public void Hide ()
	{
		guiCamera.enabled = false;
	}

	void Init ()
	{
		warrior = PlayerController.Instance.combatController;

		healthDisplay.warrior = warrior;
		healthDisplay.Init(warrior);
		AutoShowHide();

		if (Region.current != RegionId.Home) {
			// Outside the home region, where Start hides the view buttons, the camera follows the
			// warrior from the start.
			cameraController.Follow(warrior.transform);
		}
	}

	void OnReturnFromCharacterMenu ()
	{
		gameObject.SetActive(true);
		// Returning from the character menu restores play state and refreshes the shield,
		// equipment and material on the character.
		Game.Instance.State = Gamestate.Play;

		if (Player.Instance.controller != null) {
			Player.Instance.controller.SetHomeShield();
		}

		if (Player.Instance.CombatController != null) {
			Player.Instance.CombatController.InitEquipment(true);
			CharacterFactory.SetMaterial(Player.Instance.CombatController);
		}
	}

	void HandleButtonPress (GenericButton button)
	{
		if (button == addEpicButton) {
			Store.Open(StoreInstanceManager.Page.EpicPoints, "homegui_epic");
		}

		if (button == addSilverButton) {
			Store.Open(StoreInstanceManager.Page.SilverCoins, "homegui_silver");
		}
		else if (button == optionsButton) {
			Game.IsPaused = true;
		}
		else if (button == customizeButton) {
			if (Debug.isDebugBuild) {
				Debug.Log("Activating customization");
			}
			CharacterMenu.Open(Player.GetCareerData(), Player.GetCharacterData(), OnReturnFromCharacterMenu, false, null);
		}
		else if (button == viewModeButtonFollowMode) {
			// The two view buttons alternate: only the one that switches to the other mode is
			// shown.
			if (cameraController && warrior) {
				cameraController.Follow(warrior.transform);
			}

			if (viewModeButtonFollowMode) {
				viewModeButtonFollowMode.gameObject.SetActive(false);
			}

			if (viewModeButtonTopView) {
				viewModeButtonTopView.gameObject.SetActive(true);
			}
		}
		else if (button == viewModeButtonTopView) {
			if (cameraController) {
				cameraController.TopView();
			}

			if (viewModeButtonFollowMode) {
				viewModeButtonFollowMode.gameObject.SetActive(true);
			}

			if (viewModeButtonTopView) {
				viewModeButtonTopView.gameObject.SetActive(false);
			}
		}
		else if (button == healButton && HealingScreen.Instance) {
			HealingScreen.Instance.OnPlayerActivate();
		}
	}

	void HandleGameOnStateChange (Gamestate state)
	{
		AutoShowHide();
	}

	void OnPause (bool isPause)
	{
		AutoShowHide();
	}

	void AutoShowHide ()
	{
		// The overlay shows only during unpaused play and hides in any other state.
		if (Game.Instance.State == Gamestate.Play && !Game.IsPaused) {
			if (!guiCamera.enabled) {
				Show();
			}
		}
		else if (guiCamera.enabled) {
			Hide();
		}
	}

	void Update ()
	{
		if (guiCamera.enabled) {
			if (Screen.orientation != lastScreenOrientation) {
				SetEdgePosition();
			}

			// GUI touches go first; the player and top-view taps get input only when the GUI did
			// not take it.
			guiTouch.HandleTouch();

			if (!guiTouch.isTouched) {
				if (PlayerController.Instance != null) {
					PlayerController.Instance.HandleTouch();
				}
				if (cameraController.mode == CameraController.Mode.TopView) {
					cameraController.topView.HandleTaps();
				}
			}

			silverText.text = "$" + Player.GetCareerData().money;
			epicText.text = "€" + Player.GetPlayerData().epicPoints; 

			// The heal button is kept shown while wounds are above zero and hidden otherwise.
			if (healButton && Player.GetCharacterData().wounds > 0 && !healButton.gameObject.activeInHierarchy) {
				healButton.gameObject.SetActive(true);
			}
			else if (healButton && Player.GetCharacterData().wounds <= 0 && healButton.gameObject.activeInHierarchy) {
				healButton.gameObject.SetActive(false);
			}

			// Hearts should equal 1 plus the rounded Health perk strength; a strength of 2.4 means
			// 3 hearts, and any mismatch rebuilds the display.
			if (healthDisplay != null && healthDisplay.heartCount != 1 + Mathf.RoundToInt(Perk.GetMaximumEffectStrength(Perk.EffectType.Health, Player.GetCharacterData()))) {
				healthDisplay.Init(warrior);
			}
		}
		else {
			// With the overlay hidden, the player still receives touches in character-zoom mode,
			// and mainTouch handles the rest.
			if (cameraController.mode == CameraController.Mode.CharacterZoom) {
				PlayerController.Instance.HandleTouch();
			}

			mainTouch.HandleTouch();
		}
	}

	void OnDrawGizmos ()
	{
	}

	void OnHeal (int amount)
	{
		// The healed amount is not used; the hearts are redrawn from the current state.
		healthDisplay.SetHearts();
	}
}
