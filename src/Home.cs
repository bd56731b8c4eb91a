/*
 * Sets up the home base scene: loads adventure entry points, enters play, raises OnLoadHome,
 * saves, and may start a level-up or the first adventure. Three seconds later it marks the game
 * started and begins watching the player's transform. From then on it moves the character back to
 * the spawn point whenever no ground lies below.
 */
using UnityEngine;

public class Home : MonoBehaviour
{
	public static event System.Action OnLoadHome;

	public static Home Instance { get; private set; }

	public Transform playerSpawnPos;
	public GameObject saunaObject;
	/// <summary>
	/// Set on the first key or touch; CameraFollowCharacter reads it to raise its speed caps.
	/// </summary>
	public bool screenTapped;

	private Transform playerTransform;

	void OnEnable () {
		Instance = this;
	}

	void OnDisable () {
		Instance = null;
	}

	void Start ()
	{
		AdventureFactory.Load();
		AdventureFactory.CreateEntryPoints();
		
		// State is set to Play before OnLoadHome fires, so listeners see play mode.
		Game.Instance.State = Gamestate.Play;

		if (UnityEngine.Debug.isDebugBuild) {
			UnityEngine.Debug.Log("-- ONLOADHOME --");
		}
		if (OnLoadHome != null) {
			OnLoadHome();
		}

		AdventureManager.Instance.SaveState(PlayerData.State.Home);

		if (UnityEngine.Debug.isDebugBuild) {
			if (HomeUpgrade.GetDefaultBuildings() == null) {
				Debug.LogError("HomeUpgrade.GetDefaultBuildings() == null");	
			}

			if (Player.GetCharacterData() == null) {
				UnityEngine.Debug.LogError("Player.GetCharacterData() == null");
			}
			else if (Player.GetCharacterData().homeUpgrades == null) {
				UnityEngine.Debug.LogError("Player.GetCharacterData().homeUpgrades == null");
			}

			if (Player.GetCareerData() == null) {
				UnityEngine.Debug.LogError("Player.GetCareerData() == null");
			}

			if (AdventureManager.Instance == null) {
				UnityEngine.Debug.LogError("dventureManager.Instance == null");
			}

			if (Camera.main == null) {
				UnityEngine.Debug.LogError("Camera.main == null");
			}
		}

		if (Experience.CanLevelUp(Player.GetCareerData(), Player.GetCharacterData())) {
			AdventureManager.Instance.StartLevelUp();
		}
		
		// Quality level 0 gets a 50-unit far plane, level 1 gets 80, and higher levels get 120.
		if (QualitySettings.GetQualityLevel() == 0) {
			Camera.main.farClipPlane = 50;
		}
		else if (QualitySettings.GetQualityLevel() <= 1) {
			Camera.main.farClipPlane = 80;
		}
		else {
			Camera.main.farClipPlane = 120;
		}

		// A fresh career with no experience, level 1 and no choices starts adventure 45 at once (again,
		// when it was left before its first choice, counted once); this relies on the entry points created above.
		if (Player.GetCareerData().experience <= 0 && Player.GetCharacterData().level == 1 && Player.GetCareerData().choices.Count == 0) {
			Player.GetCareerData().adventures.Remove(45);
			AdventureManager.Instance.StartAdventure(45, AdventureFactory.GetScreen(AdventureFactory.entryPoints[45].screenId, 45));
		}

		Invoke("SetGameStarted", 3);

		SaveManager.Instance.Save(false);
	}

	void Update ()
	{
		if (!screenTapped && Input.anyKey) {
			screenTapped = true;
		}

		CheckAgainstVoid();
	}

	/// <summary>
	/// The sauna forwards a tap or the player's arrival here: it opens the healing screen.
	/// </summary>
	void OnPlayerActivate ()
	{
		HealingScreen.Instance.OnPlayerActivate();
	}

	void CheckAgainstVoid ()
	{
		if (playerTransform) {
			Ray ray = new Ray(playerTransform.position + Vector3.up, -Vector3.up);
			// Casts from one unit above the player, 20 units down; with no hit, the character goes
			// back to the spawn point.
			bool hasHit = Physics.Raycast(ray, 20, 2147483640);

			if (!hasHit) {
				if (Debug.isDebugBuild) {
					Debug.LogError("The void! The void!");
				}

				playerTransform.position = playerSpawnPos.position;
			}
		}
	}

	void SetGameStarted ()
	{
		Player.GetCareerData().gameStarted = true;
		playerTransform = Player.Instance.controller.character.transform;
	}
}
