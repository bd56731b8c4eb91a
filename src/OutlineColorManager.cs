/*
 * Colours the outline of a warrior model. Pulse flashes the outline of every renderer under the
 * model whose material has an "_OutlineColor" to pulseColor and fades it back over pulseTime;
 * Reset puts the original colours back at once. The renderers are found on first use, or again
 * through FindRenderers after the model's parts change.
 */
using System.Collections.Generic;
using UnityEngine;

public class OutlineColorManager : MonoBehaviour {
	public Color pulseColor = Color.red;
	public float pulseTime = 0.5f;

	private List<Renderer> renderers;
	private List<Color> originalColors;
	private float pulseLeft;

	public void FindRenderers() {
		renderers = new List<Renderer>();
		originalColors = new List<Color>();
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) {
			if (r.material != null && r.material.HasProperty("_OutlineColor")) {
				renderers.Add(r);
				originalColors.Add(r.material.GetColor("_OutlineColor"));
			}
		}
	}

	public void Pulse() {
		if (renderers == null)
			FindRenderers();
		pulseLeft = pulseTime;
	}

	public void Reset() {
		pulseLeft = 0f;
		SetColors(0f);
	}

	void Update() {
		if (pulseLeft <= 0f)
			return;

		pulseLeft -= Time.deltaTime;
		SetColors(pulseTime > 0f ? Mathf.Clamp01(pulseLeft / pulseTime) : 0f);
	}

	// amount 0 gives the original colours, 1 the full pulse colour.
	private void SetColors(float amount) {
		if (renderers == null)
			return;

		for (int i = 0; i < renderers.Count; i++) {
			if (renderers[i] != null)
				renderers[i].material.SetColor("_OutlineColor", Color.Lerp(originalColors[i], pulseColor, amount));
		}
	}
}
