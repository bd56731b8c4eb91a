/*
 * Saves numbered screenshots on a key press, or repeatedly at an interval while toggled on. The
 * counter is kept in PlayerPrefs so file names continue across runs; for example, counter 3 gives
 * Unity-SuperSized_3.png in the path folder.
 */
using System;
using UnityEngine;

public class ScreenshotUtility : MonoBehaviour
{
	private void Start()
	{
		this.counter = PlayerPrefs.GetInt("screenshot_count");
		if (!this.path.EndsWith("/"))
		{
			this.path += "/";
		}
	}

	private void Update()
	{
		if (Input.GetKeyUp(this.screenshotKey))
		{
			// In repeat mode the key toggles timed capture instead of taking a single shot.
			if (this.repeat)
			{
				this.isRepeating = !this.isRepeating;
			}
			else
			{
				this.TakeScreenshot();
			}
		}
		if (this.repeat && this.isRepeating)
		{
			this.timer += Time.deltaTime;
			if (this.timer > this.repeatInterval)
			{
				this.TakeScreenshot();
				// Resetting to zero rather than subtracting drops any time that ran past the
				// interval.
				this.timer = 0f;
			}
		}
	}

	public void TakeScreenshot()
	{
		if (GameVersion.ShouldDebug())
		{
			Debug.Log(string.Concat(new object[]
			{
				"Attempting to save ",
				this.path,
				this.fileBaseName,
				"_",
				this.counter,
				".png"
			}));
		}
		ScreenCapture.CaptureScreenshot(string.Concat(new object[]
		{
			this.path,
			this.fileBaseName,
			"_",
			this.counter,
			".png"
		}), this.supersize);
		this.counter++;
		PlayerPrefs.SetInt("screenshot_count", this.counter);
	}

	private int counter;

	public KeyCode screenshotKey = KeyCode.F1;

	public string path = "C:/Screenshots/";

	public string fileBaseName = "Unity-SuperSized";

	public int supersize = 2;

	public bool repeat;

	public float repeatInterval = 5f;

	private bool isRepeating;

	private float timer;
}
