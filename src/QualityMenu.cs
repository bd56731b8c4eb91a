/*
 * Sets the graphics quality level. SetQuality applies the level, saves it as PlayerPrefs
 * "quality_level" (which GameLoader reads on the next start) and tells the listeners of
 * OnQualityChange. GetAutoQuality picks a level from the device's memory when none was saved.
 */
using System;
using UnityEngine;

public class QualityMenu {
	public static event Action OnQualityChange;

	public static void SetQuality(int level) {
		level = Mathf.Clamp(level, 0, QualitySettings.names.Length - 1);
		QualitySettings.SetQualityLevel(level, true);
		PlayerPrefs.SetInt("quality_level", level);

		if (OnQualityChange != null)
			OnQualityChange();
	}

	// Example: 1.5 GB of memory gives level 2; 4 GB or more gives the highest level.
	public static int GetAutoQuality() {
		int memory = SystemInfo.systemMemorySize;
		if (memory < 1024)
			return 1;
		if (memory < 2048)
			return 2;
		if (memory < 4096)
			return 3;
		return QualitySettings.names.Length - 1;
	}
}
