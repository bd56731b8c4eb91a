/*
 * Boots the game: Awake unpauses, starts the loading coroutine and applies the saved or automatic
 * graphics quality. The coroutine shows the spinner, loads and saves the player, sets a replay
 * default, signs in, then waits a fixed number of frames before hiding the spinner and calling
 * StartGame. StartGame either continues a living character or loads the main menu.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;


public class GameLoader : MonoBehaviour
{
	static readonly bool loadMainMenu = false;
	
	bool splashEnded = false;
	bool loadOld = false;

	int fakeLoadCycles = 32;
	int fakeLoadCyclesSignedIn = 84;

	private void Awake()
	{
        Debug.Log("GAMELOADER");
        
		if (Game.IsPaused)
		{
			Game.Instance.SetPause(false);
		}
		
		// StartCoroutine runs Initialize up to its first yield at once, so the spinner is shown
		// before the quality is set.
		StartCoroutine(Initialize());

		if (PlayerPrefs.HasKey("quality_level")) {
			QualityMenu.SetQuality (PlayerPrefs.GetInt ("quality_level"));
		} else {
			QualityMenu.SetQuality (QualityMenu.GetAutoQuality ());
		}
		
		return;
	}

	private IEnumerator Initialize()
	{
		LoadingSpinner.Instance.Show("Loading");
		yield return null;

		BrivoVex.Authentication.Authenticator.Init();

		if (GameVersion.ShouldDebug())
			Debug.Log("Loading game");
		
		Player.Load();
		SaveManager.Instance.Save(false);
		
		// This is set only once, and only after a quality level has been saved. Replays are off
		// below quality level 2 or on Android.
		if (!PlayerPrefs.HasKey("replays_allowed") && PlayerPrefs.HasKey("quality_level"))
		{
			if (QualitySettings.GetQualityLevel() < 2
			    || Application.platform == RuntimePlatform.Android)
				PlayerPrefs.SetInt("replays_allowed", 0);
			else
				PlayerPrefs.SetInt("replays_allowed", 1);
		}

		try
		{
			SocialManager.Instance.Login(true);
		}
		catch (System.Exception ex)
		{
			Debug.LogError("Social sign in failed. " + ex.Message);
		}

        // These are frames, not seconds: 84 frames when signed in, otherwise 32.
        float cycles = BrivoVex.Authentication.Authenticator.HasLoggedIn ? fakeLoadCyclesSignedIn : fakeLoadCycles;

        while (cycles > 0f)
        {
            cycles--;
            yield return null;
        }

        LoadingSpinner.Instance.Hide();
		StartGame();
	}

	void StartGame()
	{
		if (splashEnded)
			return;

		if (GameVersion.ShouldDebug())
			Debug.Log("StartGame");
		
		splashEnded = true;

		Player.Load();
		// The game continues only when character data exists, the player state is not Dead and the
		// character is alive; otherwise it opens the main menu.
		if (Player.GetCharacterData() == null
		    || Player.GetPlayerData().playerState == PlayerState.Dead
		    || !Player.GetCharacterData().isAlive)
			loadOld = false;
		else
			loadOld = true;

		GameStats.OnStartGame();
		
		if (!loadMainMenu)
		{
			if (loadOld)
			{
				GameStats.Log("game_started_continue", false);
				Player.ContinueGame();
			}
			else
			{
				GameStats.Log("game_started_new", false);
				SceneManager.LoadScene("MainMenu");
			}
		}
		else
		{
			SceneManager.LoadScene("MainMenu");
		}
		
		ScreenManager.RenderOnGUI = true;
    }
}
