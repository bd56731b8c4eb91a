/*
 * Runs the pause screen: it opens and closes its UI root, matches the settings toggles to stored
 * preferences, and shows login and cloud-save status. Escape in Update flips Game.IsPaused, and
 * the Game.OnPauseGame event calls back into Show or Hide, so the pause flag normally controls
 * visibility. Show turns ScreenManager.RenderOnGUI off, Hide turns it back on, and Init refreshes
 * the controls each time the menu opens. While the menu is enabled, sync completions from the save
 * manager re-run UpdateSyncInfo.
 */
using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using System.Linq;
using BrivoVex.Authentication;

public class PauseMenu : MonoBehaviour {
    [SerializeField]
    GameObject uiRoot;
    [SerializeField]
    Text syncedLabel;
    [SerializeField]
    Toggle soundsToggle;
    [SerializeField]
    Toggle musicToggle;
    [SerializeField]
    Toggle replaysToggle;
    [SerializeField]
    Toggle combatInfoToggle;
    [SerializeField]
    Text versionText;
    [SerializeField]
    Text loggedInAsText;
    [SerializeField]
    Button logInButton;
    [SerializeField]
    Button logOutButton;
    [SerializeField]
    Button titleMenuButton;
    [SerializeField]
    Button quitButton;
    [SerializeField]
    Toggle aiCheatToggle;
    [SerializeField]
    Button winFightButton;
    [SerializeField]
    Button achievementsButton;
    [SerializeField]
    Button leaderboardButton;
    [SerializeField]
    GameObject syncButton;
    [SerializeField]
    GameObject syncIcon;
    [SerializeField]
    SignInForm signInForm;
    [SerializeField]
    GameObject resendVerificationButton;

    /// <summary>
    /// Time of the last accepted Sync press. It starts at DateTime's default minimum, so the first
    /// press always passes the 20-second throttle.
    /// </summary>
    private DateTime _lastRefreshPress;

    /// <summary>
    /// Starts hidden. Hide returns early when the root is already inactive, so this only changes
    /// state when the root begins active.
    /// </summary>
    private void Awake() {
        Hide();
    }

    private void OnEnable() {
        Game.OnPauseGame += Game_OnPauseGame;
        SaveManager.SyncSucceeded += UpdateSyncInfo;

        // The achievements and leaderboard buttons appear only when a social interface is active.
        // This is checked on each enable, not every frame.
        achievementsButton.gameObject.SetActive(SocialManager.ActiveSocialInterface != SocialManager.SocialInterface.None);
        leaderboardButton.gameObject.SetActive(SocialManager.ActiveSocialInterface != SocialManager.SocialInterface.None);
    }

    private void OnDisable() {
        Game.OnPauseGame -= Game_OnPauseGame;
        SaveManager.SyncSucceeded -= UpdateSyncInfo;
    }

    // Update is called once per frame
    void Update () {
		// Escape counts only during play and only when no popup, loading spinner or store is
		// showing, so it does not toggle pause under another overlay.
		if (Game.Instance.State == Gamestate.Play && Input.GetKeyUp(KeyCode.Escape) && ! ModalDialogManager.Instance.IsPopupVisible && ! LoadingSpinner.Instance.isActiveAndEnabled && ! Store.Instance.isOpen) {
			// Unpausing needs the menu to be visible. Pausing needs it hidden with RenderOnGUI on.
			// Show clears RenderOnGUI, so a second Escape while the menu is shown takes the
			// unpause branch.
			if (Game.IsPaused && uiRoot.activeInHierarchy) {
				Game.IsPaused = false;
            } else if (!Game.IsPaused && ! uiRoot.activeInHierarchy && ScreenManager.RenderOnGUI) {
				Game.IsPaused = true;
			}
		}


        // Every frame, the sync button and spinner icon are matched to the save manager's syncing
        // flag, but only for verified accounts. Other states are set by UpdateSyncInfo and Sync.
        if (Authenticator.IsInitialized && Authenticator.IsVerified) {
            syncButton.SetActive(! SaveManager.Instance.IsSyncing);
            syncIcon.SetActive(SaveManager.Instance.IsSyncing);
        }

	}
	
	public void Show() {
        // The early return stops repeated pause events from running Init again.
        if (uiRoot.activeInHierarchy) return;

		uiRoot.SetActive(true);
		ScreenManager.RenderOnGUI = false;
		Init();
	}
	
	private void Game_OnPauseGame(bool doPause) {
		// Pausing never shows the menu in the MainMenu or GameLoader scenes. Any unpause event, or
		// a pause in those scenes, hides it.
		if (doPause && SceneManager.GetActiveScene().name != "MainMenu" && SceneManager.GetActiveScene().name != "GameLoader")
			Show();
		else
			Hide();
	}
	
	// check if music and sounds are on/off
	void Init() {
        Debug.Log("Pausemenu init " + Authenticator.HasLoggedIn + " " + Authenticator.IsVerified);
		musicToggle.isOn = AmbientMusic.isOn;
		soundsToggle.isOn = SoundManager.isSoundsOn;

		// Reads the stored replay preference, defaulting to off, even though the toggle is hidden
		// just below.
		replaysToggle.isOn = PlayerPrefs.GetInt("replays_allowed", 0) > 0;

        combatInfoToggle.isOn = Player.GetPlayerData().enableCombatInfo;

		replaysToggle.gameObject.SetActive(false);
		
		// The title, quit, login and logout buttons are disabled while a Combat instance exists.
		titleMenuButton.interactable = ! Combat.Instance;

		quitButton.interactable = ! Combat.Instance;
        
        // The quit button exists only on the Windows, macOS and Linux standalone players and on
        // Android.
        quitButton.gameObject.SetActive(Application.platform == RuntimePlatform.WindowsPlayer ||
            Application.platform == RuntimePlatform.OSXPlayer ||
            Application.platform == RuntimePlatform.LinuxPlayer ||
            Application.platform == RuntimePlatform.Android);
		
		logInButton.interactable = ! Combat.Instance;
		
		logOutButton.interactable = ! Combat.Instance;

        resendVerificationButton.SetActive(Authenticator.HasLoggedIn && !Authenticator.IsVerified);
		
		versionText.text = "Sword & Glory v" + GameVersion.VersionInfo.versionCode;
		// Non-release builds append the version type after the version code.
		if(GameVersion.VersionInfo.versionType != GameVersion.VersionType.Release){
			versionText.text = versionText.text + " " + GameVersion.VersionInfo.versionType;
		}
		
		// Cheat controls appear only in debug builds while the combat state is Play or Intro. The
		// AI toggle is still matched to the opponent's AIWarrior when those controls stay hidden.
		bool showCheats = Debug.isDebugBuild && (Combat.state == Gamestate.Play || Combat.state == Gamestate.Intro);
		if(Combat.Instance && Combat.Instance.warriorTwo){
			AIWarrior warrior = Combat.Instance.warriorTwo.GetComponent<AIWarrior>();
			aiCheatToggle.isOn = warrior.isActive;
		}	

		aiCheatToggle.gameObject.SetActive(showCheats);
		winFightButton.gameObject.SetActive(showCheats);

        UpdateSyncInfo();
	}
	
	
	
	/// <summary>
	/// Rebuilds the account and cloud-save display from the current authenticator and save manager
	/// state. It is called from Init, after a manual sync, and on each SyncSucceeded event.
	/// </summary>
	private void UpdateSyncInfo() {

        if (Authenticator.HasLoggedIn) {
            string allAccountsText = string.Empty;
            // Joins the display text of each logged-in provider with commas, so two providers A
            // and B show "A, B".
            allAccountsText += string.Join(", ", Authenticator.Providers.Where(x => x.HasLoggedIn).Select(x => x.LoggedInUIText).ToArray());
            loggedInAsText.text = allAccountsText;

            loggedInAsText.gameObject.SetActive(true);
        }
        else {
            loggedInAsText.gameObject.SetActive(false);
        }

        logInButton.gameObject.SetActive(!Authenticator.HasLoggedIn);
        // Logout shows only for logged-in accounts that are unverified, and it always shows in the
        // editor.
        logOutButton.gameObject.SetActive((Authenticator.HasLoggedIn && !Authenticator.IsVerified) || Application.isEditor);

        syncButton.SetActive(Authenticator.HasLoggedIn && !SaveManager.Instance.IsSyncing);
        syncIcon.SetActive(Authenticator.HasLoggedIn && SaveManager.Instance.IsSyncing);

        // The status line is chosen in this order: not logged in, unverified, last sync time, any
        // DLL-not-found error, then the not-yet-synced message.
        if (Authenticator.HasLoggedIn) {
            if (Authenticator.IsVerified) {
                var lastSynced = SaveManager.Instance.GetLastSynced();
		        if(lastSynced != null) {
                    syncedLabel.text = "Synced " + lastSynced + " UTC";

                } else if( ! string.IsNullOrEmpty(SaveManager.DllNotFoundError)) {
                    syncedLabel.text = SaveManager.DllNotFoundError;
                    
                } else {
                    syncedLabel.text = "Data not yet synced to server.";
                }
            }
            else {
                syncedLabel.text = "Account is unverified.";
            }
        }
        else {
            syncedLabel.text = "Log in to enable cloud save.";
        }
    }

    /// <summary>
    /// The resend button is hidden at once so it cannot be pressed twice while the request runs.
    /// Only a later Init shows it again.
    /// </summary>
    public void ResendVerificationEmail() {
        resendVerificationButton.SetActive(false);
        Authenticator.ResendVerificationEmail((success, errorMsg) => {
            if (success) {
                // The popup names the email address only when an account provider of that type is
                // registered.
                var droidAccount = Authenticator.GetProvider<BrivoVexAccountAuthenticationProvider>();
                if (droidAccount == null) {
                    ModalDialogManager.Instance.ShowPopup("Verification email sent", "If you do not receive the email in a short while, please contact the developer.", "OK");
                }
                else {
                    ModalDialogManager.Instance.ShowPopup("Verification email sent", "If you do not receive the email to " +  droidAccount.Email + " in a short while, please contact the developer.", "OK");
                }
            }
            else {
                ModalDialogManager.Instance.ShowPopup("Sending verification email failed", errorMsg, "OK");
            }
        });
    }

	/// <summary>
	/// Closing also unpauses and turns GUI rendering back on. A menu that is already hidden returns
	/// without touching Game.IsPaused.
	/// </summary>
	public void Hide() {
        if (!uiRoot.activeInHierarchy) return;
		uiRoot.SetActive(false);
		ScreenManager.RenderOnGUI = true;
		Game.IsPaused = false;
	}
	
	/// <summary>
	/// Applies the sound setting at once and stores it as 1 or 0 under sounds_on. MusicOn below
	/// does the same under music_on.
	/// </summary>
	public void SoundsOn(bool enable) {
		SoundManager.isSoundsOn = enable;
		PlayerPrefs.SetInt("sounds_on", enable ? 1 : 0);		
	}
	
    public void Sync() {
        // Presses within 20 seconds of the last accepted one are ignored. For example, a press 12
        // seconds later is dropped and does not reset the timer.
        if ((DateTime.UtcNow - _lastRefreshPress).TotalSeconds < 20) {
            return;
        }

        _lastRefreshPress = DateTime.UtcNow;

        // An unverified login retries sign-in silently instead of syncing and switches to the
        // spinner. Update leaves that alone because it updates the sync display only for verified
        // accounts.
        if (Authenticator.HasLoggedIn && !Authenticator.IsVerified) {
            Authenticator.SilentLogin(true, false);
            syncButton.SetActive(false);
            syncIcon.SetActive(true);
        }
        else if(! SaveManager.Instance.IsSyncing) {
		    SaveManager.Instance.Sync();
            UpdateSyncInfo();
        }

    }

    public void MusicOn(bool enable) {
		AmbientMusic.isOn = enable;
		PlayerPrefs.SetInt("music_on", enable ? 1 : 0);		
	}

	public void ReplaysOn(bool enable) {
		PlayerPrefs.SetInt("replays_allowed", enable ? 1 : 0);
	}

    /// <summary>
    /// This changes player data in memory only; nothing here saves it.
    /// </summary>
    public void SetCombatInfoVisibility(bool enable) {
        Player.GetPlayerData().enableCombatInfo = enable;
    }
	
	public void Login() {
        // The sign-in form opens only when some network is reachable; otherwise a popup explains
        // the problem.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            ModalDialogManager.Instance.ShowPopup("No Internet connection", "Please make sure you are connected to the Internet and try again.", "OK");
        }
        else {
            signInForm.Open();
        }
	}
	
	public void ToggleAI(bool isOn){
		if(Combat.Instance && Combat.Instance.warriorTwo){
			AIWarrior warrior = Combat.Instance.warriorTwo.GetComponent<AIWarrior>();
			if(warrior){
				warrior.isActive = isOn;
			}		
		}
	}

	public void WinFight() {
		Combat.Instance.EndCombat();
		Game.IsPaused = false;
	}

    /// <summary>
    /// Sign-out happens only when the user confirms in the popup. LogOutCallback then signs out all
    /// providers and closes the menu.
    /// </summary>
    public void LogOut() {
        ModalDialogManager.Instance.ShowPopup("Log out", "Are you sure?", "Sign out", LogOutCallback, "Cancel");
    }

    private void LogOutCallback() {
        Debug.Log("LogOutCallback");
        Authenticator.SignOutAll();
        
        Hide();
    }
	
	/// <summary>
	/// Unpauses and hides before loading, so the pause state does not carry into the title scene,
	/// and shows the loading screen while the scene loads.
	/// </summary>
	public void ReturnToTitleMenu() {
		Game.IsPaused = false;
		Hide();
		LoadingScreen.SetLoading(true, "Title Menu");
		SceneManager.LoadScene("MainMenu");
	}
	
	public void Quit() {
        ModalDialogManager.Instance.ShowPopup("QUIT", "Are you sure you want to quit?", "QUIT", delegate {
            Application.Quit();
        }, "Cancel");
	}
	
	public void ContactDevelopers() {
		// The subject and body are percent-escaped separately so that spaces and newlines survive
		// inside the mailto URI.
		string emailSubject = Uri.EscapeDataString("Message from Sword & Glory player");
		string emailBody = "My device: " + SystemInfo.deviceModel + " OS: " + SystemInfo.operatingSystem;
		
		if (! string.IsNullOrEmpty(Player.GetPlayerData().userName)) {
			emailBody += "\nUsername: " + Player.GetPlayerData().userName;
		}

	    // Provider lines, each marked unverified where needed, and the save id are added only when
	    // someone is logged in.
	    if (Authenticator.HasLoggedIn && Authenticator.Providers != null && Authenticator.Providers.Count > 0) {
	        foreach (var provider in Authenticator.Providers) {
	            if (provider.HasLoggedIn) {
	                emailBody += "\n" + provider.LoggedInUIText;
	                if (! provider.IsVerified) {
	                    emailBody += " (unverified)";
	                }
	            }
	        }

		    string saveId = SaveManager.Instance.IdentityId;
		    if (! string.IsNullOrEmpty(saveId)) {
		        emailBody +=  "\nSave id: " + saveId;
		    }
		}
		
		emailBody += "\n\n";
		
		emailBody = Uri.EscapeDataString(emailBody);
		
		var emailUri = string.Format("mailto:support@studio.example?subject={0}&body={1}", emailSubject,
			emailBody);
		
		Application.OpenURL (emailUri);
	}

    /// <summary>
    /// Any exception from the social login is logged instead of propagated, so a failed connection
    /// attempt does not break the button handler.
    /// </summary>
    public void ConnectGooglePlayGames() {
        try {
            SocialManager.Instance.Login(false);
        }
        catch (Exception e) {
            Debug.LogException(e);
        }
    }
}
