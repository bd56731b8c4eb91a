/*
 * Sits beside an OutlineColorManager on an object whose model is swapped at run time (the home's
 * main building). Init makes the manager look up the new model's renderers.
 */
using UnityEngine;

public class OutlineCMFindRenderer : MonoBehaviour {

	public void Init() {
		OutlineColorManager manager = GetComponent<OutlineColorManager>();
		if (manager != null)
			manager.FindRenderers();
	}
}
