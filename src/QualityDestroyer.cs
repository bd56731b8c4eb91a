/*
 * Removes its GameObject at startup when the quality level falls outside the inclusive range from
 * minQuality to maxQuality.
 */
using UnityEngine;

/// <summary>
/// Destroys the game object based on the set quality level
/// </summary>
public class QualityDestroyer : MonoBehaviour
{
	public int minQuality = 0;
	public int maxQuality = QualityMenu.highestLevel;

	void Awake()
	{
		// Checked only in Awake: with min 2 and max 5, level 1 or 6 destroys the object, and a
		// later quality change does not bring it back.
		if (QualitySettings.GetQualityLevel() > maxQuality)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Destroying " + gameObject.name + " at quality level " + QualitySettings.GetQualityLevel() + ", max was " + maxQuality);
			Destroy(gameObject);
		}
		else if (QualitySettings.GetQualityLevel() < minQuality)
		{
			if (Debug.isDebugBuild)
				Debug.Log("Destroying " + gameObject.name + " at quality level " + QualitySettings.GetQualityLevel() + ", min was " + minQuality);
			Destroy(gameObject);
		}
	}
}
