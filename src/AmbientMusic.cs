/*
 * Picks and plays background music on one AudioSource. Whenever nothing is playing and music is
 * on, Update chooses a clip by checking the scene name, then Combat.state, then the player's clan
 * and level. Combat and Home load events stop or swap the current track. The static isOn flag is
 * read from PlayerPrefs after a short delay; it gates every start and stops playback when cleared.
 */
using UnityEngine;

public class AmbientMusic : MonoBehaviour
{
	public static bool isOn = false;

	public static AmbientMusic Instance { get; private set; }

	public AudioClip menuMusic;
	public AudioClip funeralMusic;
	public AudioClip ambientBasic;
	public AudioClip ambientEagle;
	public AudioClip ambientElk;
	public AudioClip ambientBear;
	public AudioClip ambientClanless;
	public AudioClip combatIntro;
	public AudioClip combatOutroWin;

	AudioSource audioSource;

	void Awake ()
	{
		Instance = this;

		audioSource = GetComponent<AudioSource>();
		// Keeps the music running while AudioListener.pause is set, so pausing the game does not
		// silence it.
		audioSource.ignoreListenerPause = true;
	}

	void Start ()
	{
		// Until Init runs, isOn keeps its existing value (false on first load), so no track starts
		// in the first tenth of a second.
		Invoke("Init", 0.1f);
	}

	void Init ()
	{
		// A missing key means music on; a stored 1 means on and any other value means off.
		if (PlayerPrefs.HasKey("music_on")) {
			isOn = PlayerPrefs.GetInt("music_on", 1) == 1;
		}
		else {
			isOn = true;
		}		

		Debug.Log("AmbientMusic init " + isOn);
	}

	void OnEnable ()
	{
		Combat.OnLoadCombat += OnLoadCombat;
		Home.OnLoadHome += OnLoadHome;
	}

	void OnDisable ()
	{
		Combat.OnLoadCombat -= OnLoadCombat;
		Home.OnLoadHome -= OnLoadHome;
	}

	void Update ()
	{
		// A new clip is chosen only when the source is empty or has finished, so tracks change at
		// their end rather than mid-play.
		if (audioSource.clip == null || !audioSource.isPlaying) {
			if (isOn) {
				if (!AudioListener.pause && AudioListener.volume > 0) {
					if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "GameLoader" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "MainMenu" || UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "Splash") {
						GetComponent<AudioSource>().clip = menuMusic;
						GetComponent<AudioSource>().Play();
					}
					else {
						// The length check keeps Substring from throwing on scene names shorter
						// than seven characters.
						if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Length >= 7 && UnityEngine.SceneManagement.SceneManager.GetActiveScene().name.Substring(0, 7) == "Funeral" && !AdventureManager.Instance.enabled) {
							GetComponent<AudioSource>().clip = funeralMusic;
							GetComponent<AudioSource>().Play();
						}
						else if (Combat.Instance != null && !AdventureManager.Instance.enabled) {
							if (Combat.state == Gamestate.Intro) {
								GetComponent<AudioSource>().clip = combatIntro;
								GetComponent<AudioSource>().Play();
							}
							else if (Combat.state == Gamestate.Over) {
								// At game over the funeral clip plays only if the character died;
								// in other combat states nothing starts.
								if (Player.GetCharacterData() != null && !Player.GetCharacterData().isAlive) {
									GetComponent<AudioSource>().clip = funeralMusic;
									GetComponent<AudioSource>().Play();
								}
							}
						}
						else if (Player.GetCharacterData() != null) {
							// Level-1 characters always hear their clan track; otherwise each new
							// pick has a one-in-four chance of clan music, else the basic ambient
							// track.
							if (Player.GetCharacterData().level == 1) {
								PlayClanMusic(Player.GetCharacterData().clan);
							}
							else if (Random.value < 0.25f) {
								PlayClanMusic(Player.GetCharacterData().clan);
							}
							else {
								PlayAmbient();
							}
						}
					}
				}
			}
		}

		if (GetComponent<AudioSource>().isPlaying && !isOn) {
			GetComponent<AudioSource>().Stop();
		}
	}

	void OnLoadCombat ()
	{
		// Stopping the track here makes Update choose a new clip on its next frame.
		if (isOn) {
			GetComponent<AudioSource>().Stop();
		}
	}

	void OnLoadHome ()
	{
		if (GetComponent<AudioSource>().clip == menuMusic) {
			PlayClanMusic(Player.GetCharacterData().clan);
		}
	}

	public void PlayMusic (AudioClip clip)
	{
		if (isOn) {
			GetComponent<AudioSource>().clip = clip;
			GetComponent<AudioSource>().Play();
		}
	}

	public void PlayClanMusic (Clan clan) 
	{
		if (isOn) {
			if (clan == Clan.Bear) {
				GetComponent<AudioSource>().clip = ambientBear;
			}
			else if (clan == Clan.Elk) {
				GetComponent<AudioSource>().clip = ambientElk;
			}
			else if (clan == Clan.Eagle) {
				GetComponent<AudioSource>().clip = ambientEagle;
			}
			else if (clan == Clan.Clanless) {
				GetComponent<AudioSource>().clip = ambientClanless;
			}
			else {
				GetComponent<AudioSource>().clip = ambientBasic;
			}

			GetComponent<AudioSource>().Play();
		}
	}

	public void PlayAmbient ()
	{
		if (isOn) {
			GetComponent<AudioSource>().clip = ambientBasic;
			GetComponent<AudioSource>().Play();
		}
	}
}
