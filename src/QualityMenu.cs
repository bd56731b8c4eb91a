/*
 * Sets the graphics quality level (0 lowest to 5 highest, the range the game's effects test).
 * SetQuality applies the level, saves it as PlayerPrefs "quality_level" (which GameLoader reads on
 * the next start) and tells the listeners of OnQualityChange. GetAutoQuality, used when none was
 * saved, gives phones and tablets the middle level 2 and other devices the highest.
 */
using System;
using UnityEngine;

public class QualityMenu {
	public const int highestLevel = 5;
	public const int mobileLevel = 2;

	public static event Action OnQualityChange;

	public static void SetQuality(int level) {
		level = Mathf.Clamp(level, 0, highestLevel);
		QualitySettings.SetQualityLevel(level);
		PlayerPrefs.SetInt("quality_level", level);

		if (OnQualityChange != null)
			OnQualityChange();
	}

	public static int GetAutoQuality() {
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
			return mobileLevel;
		return highestLevel;
	}
}
