/*
 * Drives the main menu scene. It loads scene 0 when no Player exists, hides the continue option
 * when no living character can be resumed, and on an early run slides the camera to the
 * character-creation spot. All menu buttons feed one handler, subscribed in OnEnable and removed
 * in OnDisable, which dispatches by comparing the pressed button with each field. Sound and music
 * toggles are saved to PlayerPrefs as 1 or 0, and Escape asks for confirmation before quitting.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class MainMenu : MonoBehaviour
{
	public Transform newCharacterPosition;
	public GameObject continueButton;
	public GameObject[] testObjects;
	public Camera menuCamera;
	public GenericButton showAchievementsButton;
	public GenericButton showLeaderboardsButton;
    public GenericButton weblinkButton;
    public GenericButton soundsButton;
    public GenericButton musicButton;
    public GenericButton replayToggleButton;

    public bool showVersion = true;

    void Awake()
    {
        // return back to game scene
        if (Player.Instance == null)
        {
            // Without a Player the menu's checks cannot run, so scene 0 is loaded instead.
            SceneManager.LoadScene(0);
        }
    }

	void Start()
	{
        // Clears any pause carried over from a game that was in progress.
        Game.IsPaused = false;

        if (Player.Instance != null)
        {
            // No character can be resumed if none exists, the player is on the death screen, or
            // the character is dead.
            if (Player.GetCharacterData() == null || Player.GetPlayerData().playerState == PlayerData.State.DeathScreen || !Player.GetCharacterData().isAlive)
            {
                // Players with fewer than two started games are taken straight to character
                // creation.
                if (Player.Instance.totalStats.gamesStarted < 2)
                {
                    MoveToCharacterCreation();
                }
                continueButton.SetActive(false);
                if (Debug.isDebugBuild)
                    Debug.Log("No character alive, setting continue button inactive.");
            }
            else
            {
                if (Debug.isDebugBuild)
                {
                    Debug.Log("Character alive " + Player.GetCharacterData().isAlive + " " + Player.GetPlayerData().playerState);
                }
            }
        }

		// Test objects are kept only in debug builds; any other build destroys them.
		if (!Debug.isDebugBuild)
		{
			for (int k = 0; k < testObjects.Length; k++)
			{
				Debug.Log("Destroying test object " + testObjects[k].name);
				Destroy(testObjects[k]);
			}
		}

        if (soundsButton)
        {
            soundsButton.GetComponentInChildren<TextMesh>().text = "Sounds: " + (SoundManager.isSoundsOn ? "On" : "Off");
        }
        if (musicButton)
        {
            musicButton.GetComponentInChildren<TextMesh>().text = "Music: " + (AmbientMusic.isOn ? "On" : "Off");
        }

        // The replay toggle is removed from the menu every time it starts.
        Destroy(replayToggleButton.gameObject);
	}

	void Update()
	{
		if (Input.GetKeyUp(KeyCode.Escape))
		{
            // The quit confirmation is offered only while ScreenManager renders OnGUI.
            if (ScreenManager.RenderOnGUI)
            {
                ModalDialogManager.Instance.ShowPopup("QUIT", "Are you sure you want to quit?", "QUIT", delegate ()
	            {
	                Application.Quit();
	            }, "Cancel", null, null, null);
            }

		}
	}

	void OnEnable()
	{
		if (showAchievementsButton != null)
			showAchievementsButton.gameObject.SetActive(SocialManager.ActiveSocialInterface != SocialManager.SocialInterface.None);
		if (showLeaderboardsButton != null)
			showLeaderboardsButton.gameObject.SetActive(SocialManager.ActiveSocialInterface != SocialManager.SocialInterface.None);

        if(showAchievementsButton != null)
            showAchievementsButton.OnButtonPress += RegisterButtonHit;
        if(showLeaderboardsButton != null)
    		showLeaderboardsButton.OnButtonPress += RegisterButtonHit;
        if(soundsButton != null)
    		soundsButton.OnButtonPress += RegisterButtonHit;
        if(musicButton != null)
    		musicButton.OnButtonPress += RegisterButtonHit;
        if (weblinkButton != null)
            weblinkButton.OnButtonPress += RegisterButtonHit;
        if (replayToggleButton != null)
            replayToggleButton.OnButtonPress += RegisterButtonHit;
        // The continue button is held as a GameObject, so its GenericButton component is fetched
        // to subscribe.
        if (continueButton != null)
            continueButton.GetComponent<GenericButton>().OnButtonPress += RegisterButtonHit;
    }

	void OnDisable()
	{
        // Unsubscribing mirrors OnEnable, so re-enabling the menu does not attach the handler
        // twice.
        if (showAchievementsButton != null)
            showAchievementsButton.OnButtonPress -= RegisterButtonHit;
        if (showLeaderboardsButton != null)
            showLeaderboardsButton.OnButtonPress -= RegisterButtonHit;
        if (soundsButton != null)
		    soundsButton.OnButtonPress -= RegisterButtonHit;
        if (musicButton != null)
    		musicButton.OnButtonPress -= RegisterButtonHit;
        if (weblinkButton != null)
            weblinkButton.OnButtonPress -= RegisterButtonHit;
        if (replayToggleButton != null)
            replayToggleButton.OnButtonPress -= RegisterButtonHit;
        if (continueButton != null)
            continueButton.GetComponent<GenericButton>().OnButtonPress -= RegisterButtonHit;
    }

	/// <summary>
	/// Dispatches by reference, comparing the pressed button against each field in turn; the
	/// continue button is matched by its GameObject.
	/// </summary>
	private void RegisterButtonHit(GenericButton button)
	{
		if (button == showAchievementsButton)
		{
			SocialManager.ShowAchievements();
		} else if (button == showLeaderboardsButton)
		{
			SocialManager.ShowLeaderboards();
		} else if (button == soundsButton)
        {
            SoundManager.isSoundsOn = !SoundManager.isSoundsOn;
            soundsButton.GetComponentInChildren<TextMesh>().text = "Sounds: " + (SoundManager.isSoundsOn ? "On" : "Off");
            PlayerPrefs.SetInt("sounds_on", SoundManager.isSoundsOn ? 1 : 0);
        } else if (button == musicButton)
        {
            AmbientMusic.isOn = !AmbientMusic.isOn;
            musicButton.GetComponentInChildren<TextMesh>().text = "Music: " + (AmbientMusic.isOn ? "On" : "Off"); 
            PlayerPrefs.SetInt("music_on", AmbientMusic.isOn ? 1 : 0);
        }
        else if (button == replayToggleButton)
        {
            ToggleReplays();
        }
        else if (continueButton != null && button.gameObject == continueButton)
        {
            Player.ContinueGame();
        }
        else if (button == weblinkButton)
        {
            // analytics
            if (Application.internetReachability != NetworkReachability.NotReachable)
            {
                string eventName = "weblink";
                var eventParameters = new System.Collections.Generic.Dictionary<string, string>();
                eventParameters.Add("url", "https://www.studio.example/");
                GameStats.Log(eventName, eventParameters);
                //analytics end

                Application.OpenURL("https://www.studio.example/");
            }
        }
    }

    private void ToggleReplays()
    {

        // A missing key counts as enabled, so the first toggle turns replays off.
        bool isEnabled = PlayerPrefs.GetInt("replays_allowed", 1) == 1;
        isEnabled = !isEnabled;

        PlayerPrefs.SetInt("replays_allowed", isEnabled ? 1 : 0 );

        replayToggleButton.GetComponentInChildren<TextMesh>().text = "Replays: " + (isEnabled ? "On" : "Off");
    }

	void OnGUI()
	{
        if (!ScreenManager.RenderOnGUI)
            return;
        
        // version number in development
		if ((showVersion && Debug.isDebugBuild) || Application.isEditor)
		{
			GUI.color = Color.red;
			GUI.Label(new Rect(Screen.width-200, Screen.height-50, 200, 25), GameVersion.ToString());
		}
	}

	private void MoveToCharacterCreation()
	{
		if (newCharacterPosition)
		{
			// Stops any running tween on the camera first so two moves do not conflict. The target
			// sits 10 units behind the anchor on z.
			iTween.Stop(menuCamera.gameObject);
			iTween.MoveTo(menuCamera.gameObject, iTween.Hash("time", 0.9f, "position", newCharacterPosition.position + new Vector3(0f, 0f, -10f)));
		}
	}
}
