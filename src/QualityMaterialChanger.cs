/*
 * Sets a renderer's material from the quality level, using the level as an index into materials
 * and the last entry for any higher level; with three materials, level 5 gets materials[2].
 */
using UnityEngine;

public class QualityMaterialChanger : MonoBehaviour {

	public Renderer targetRenderer;
	public bool optimized;
	public Material[] materials;

	// Use this for initialization
	void Start () {

		// Falls back to the renderer on this object when none is assigned.
		if (targetRenderer == null)
			targetRenderer = gameObject.GetComponent<Renderer>();

		ChangeQuality();

		// An optimized instance applies its material once and then drops the array; it never
		// subscribes to quality changes, so the empty array is not read again.
		if (optimized == true)
		{
			materials = new Material[0];
		}
	}

	void OnEnable()
	{
        // Non-optimized instances follow quality changes while enabled; the matching removal in
        // OnDisable keeps subscriptions balanced.
        if (!optimized)
			QualityMenu.OnQualityChange += ChangeQuality;
	}

	void OnDisable()
	{
        if (!optimized)
			QualityMenu.OnQualityChange -= ChangeQuality;
	}

	public void ChangeQuality()
	{
		ChangeQuality(QualitySettings.GetQualityLevel());
	}

	public void ChangeQuality(int level)
	{
		// materials needs at least one entry.
		if (level >= materials.Length)
			targetRenderer.material = materials[materials.Length - 1];
		else
			targetRenderer.material = materials[level];
	}
}
