/*
 * Lays out the active children of a uGUI panel as a top-down list: each child is placed below the
 * previous one, spacing apart, and the panel's height is set to the total so a scroll view can
 * scroll over all of it.
 */
using UnityEngine;

public class VerticalListController : MonoBehaviour {
	public float spacing = 0f;

	public void UpdateList() {
		RectTransform panel = transform as RectTransform;
		float y = 0f;

		for (int i = 0; i < transform.childCount; i++) {
			RectTransform child = transform.GetChild(i) as RectTransform;
			if (child == null || !child.gameObject.activeSelf)
				continue;

			if (y > 0f)
				y += spacing;

			Vector2 pos = child.anchoredPosition;
			pos.y = -y;
			child.anchoredPosition = pos;
			y += child.sizeDelta.y;
		}

		if (panel != null) {
			Vector2 size = panel.sizeDelta;
			size.y = y;
			panel.sizeDelta = size;
		}
	}
}
