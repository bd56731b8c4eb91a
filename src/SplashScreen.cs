/*
 * Draws a fixed-size texture centred on screen while a coroutine forces landscape, caps the frame
 * rate and, on Android, waits for a main OBB path. It then sets a static flag, which Update polls
 * to load GameLoader once.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class SplashScreen : MonoBehaviour
{
	public Texture splashTexture;
	/// <summary>
	/// Stops Update from calling EndSplash again on later frames once the flag is true.
	/// </summary>
	bool isLoading = false;
	[SerializeField]
	string gppk; // Google Play Public Key. Please set yours.

	public Vector2 splashImageSize = new Vector2(320f, 320f);
	public bool autoLoad = true;
	public static bool SplashInitComplete { get; private set; }

	void Start()
	{
		StartCoroutine(Initialize());
	}
	void OnGUI()
	{
		// Example: on a 1280x720 screen with the default 320x320 size, the rect starts at (480,
		// 200).
		GUI.DrawTexture(new Rect(Screen.width * 0.5f - splashImageSize.x * 0.5f, Screen.height * 0.5f - splashImageSize.y * 0.5f, splashImageSize.x, splashImageSize.y), splashTexture);
	}
	void Update()
	{
		if (SplashInitComplete && isLoading == false)
		{
			isLoading = true;
			EndSplash();
		}
	}
	void EndSplash()
	{
		SceneManager.LoadScene("GameLoader");
	}
	IEnumerator Initialize()
	{
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		// Switch to landscape when the device is held in portrait
		if (Screen.orientation == ScreenOrientation.Portrait ||
			Screen.orientation == ScreenOrientation.PortraitUpsideDown) { Screen.orientation = ScreenOrientation.LandscapeLeft; }
		Application.targetFrameRate = 60;

		// Start Initialization procedures
		GooglePlayDownloader.Init(gppk);

		if (GooglePlayDownloader.RunningOnAndroid())
		{
			string expPath = GooglePlayDownloader.GetExpansionFilePath();
			// With a null path the OBB step is skipped, but initialization still completes.
			if (expPath == null)
			{
				Debug.Log("GooglePlayDownloader: External storage is not available!");
			}
			else
			{
				string mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
				Debug.Log("Loading obb...");

				if (mainPath == null)
				{
					GooglePlayDownloader.FetchOBB();

					while (string.IsNullOrEmpty(mainPath))
					{
						mainPath = GooglePlayDownloader.GetMainOBBPath(expPath);
						// Yields a frame between checks so the splash keeps drawing during the
						// download.
						yield return null;
					}
					yield return null;
				}
				else
				{
					Debug.Log("OBB already installed.");
				}
			}
		}

		yield return null;
		SplashInitComplete = true;
		yield return null;
	}
}
