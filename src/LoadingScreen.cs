/*
 * Draws a full-screen loading overlay through OnGUI while the static loading flag is true.
 * SetLoading turns the overlay on or off and sets its caption, and any scene load turns it off.
 * The caption is cached in a static field. When the cache is null, MakeText builds the caption
 * from the player's current state.
 */
using UnityEngine;

public class LoadingScreen : MonoBehaviour
{
	public Texture bg;
	public GUISkin guiSkin;

	/// <summary>
	/// Static, so any code can check or set loading without a reference to the component.
	/// </summary>
	public static bool loading { get; private set; }

	public static LoadingScreen Instance { get; private set; }

	private static string text = null;

	/// <summary>
	/// Subscribing here and unsubscribing in OnDisable keeps the handler registered only while the
	/// object is enabled.
	/// </summary>
	private void OnEnable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded += SceneManager_sceneLoaded;
		//register function for load complete action, so loading screen gets turned off after loading
	}

	private void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.sceneLoaded -= SceneManager_sceneLoaded;
	}

	/// <summary>
	/// Any completed scene load clears the flag, but the cached caption stays until SetLoading
	/// replaces it.
	/// </summary>
	void SceneManager_sceneLoaded (UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
	{
		loading = false;
	}

	void OnGUI()
	{
		if (!ScreenManager.RenderOnGUI) {
			return;
		}

		if (loading) {
			MakeText ();
			GUI.skin = guiSkin;

			GUIStyle titleStyle = GUI.skin.GetStyle ("title");

			// Font size follows screen height at 60 px per 1024 px, so a 768 px screen gets 45.
			titleStyle.fontSize = Mathf.RoundToInt (Screen.height * (60 / 1024f));

			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), bg);
			GUI.Label (new Rect (0, Screen.height * 0.45f, Screen.width, Screen.height * 0.1f), text, "title");
		}
	}

	/// <summary>
	/// A set caption is returned unchanged. In combat states the caption stays "Loading" when there
	/// is no last choice or its character is not found.
	/// </summary>
	private string MakeText()
	{
		if (text != null) {
			return text;
		}

		text = "Loading";

		if (Player.GetPlayerData ().playerState == PlayerData.State.Home) {
			text = Region.GetRegionName (Region.current);
		} else if (Player.GetPlayerData ().playerState == PlayerData.State.Adventure && AdventureManager.Instance != null) {
			AdventureEntryPoint entry = AdventureFactory.GetEntrypoint (AdventureManager.Instance.currentEntryPointId);

			if (entry != null)
				text = entry.adventureName;
			else
				text = "Adventure";
		} else if (Player.GetPlayerData ().playerState == PlayerData.State.Aging) {
			text = "Aging";
		} else if (Player.GetPlayerData ().playerState == PlayerData.State.Combat
		          || Player.GetPlayerData ().playerState == PlayerData.State.CombatIntro
		          || Player.GetPlayerData ().playerState == PlayerData.State.CombatOutro) {
			if (AdventureManager.Instance != null && AdventureManager.Instance.LastChoice != null) {
				CharacterData cd = AdventureFactory.GetCharacter (AdventureManager.Instance.LastChoice.characterId);

				if (cd != null) {
					// An underscore name is resolved to the generic opponent for the current entry
					// point. If that yields null, the caption falls back to "Combat".
					if (cd.name.Substring (0, 1) == "_") {
						cd = GenericOpponent.GetOpponent (AdventureManager.Instance.currentEntryPointId, cd);
					}

					if (cd != null) {
						text = Player.GetCharacterData ().name + "\nvs\n" + cd.name;
					} else {
						text = "Combat";
					}
				}
			}
		} else if (Player.GetPlayerData ().playerState == PlayerData.State.Funeral) {
			string t = Player.GetCareerData ().title.title;
			text = string.IsNullOrEmpty (t) ? "Obituary" : t;
		} else if (Player.GetPlayerData ().playerState == PlayerData.State.Levelup) {
			text = "Level Up";
		} else {
			text = "Title Menu";
		}

		return text;
	}

	private void Awake()
	{
		Instance = this;
	}

	/// <summary>
	/// Passing no text clears the cache, so the next OnGUI rebuilds the caption from player state.
	/// </summary>
	public static void SetLoading(bool doLoad, string withText = null)
	{
		loading = doLoad;
		text = withText;
	}
}
