// Stand-in for Unity's uGUI components (UnityEngine.UI), UnityEngine.Events, UnityEngine.EventSystems,
// and the namespaces UnityEngine.Assertions and UnityEngine.UI.Extensions that src imports without using their types.
// Nothing is rendered; the components hold the state the game sets. A host clicks a Button with button.onClick.Invoke().
using System.Collections.Generic;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[System.Serializable]
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		// Calls every listener, in the order added; a listener added or removed during the call takes effect next time.
		public void Invoke() { foreach (UnityAction a in listeners.ToArray()) a(); }
	}
	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	[RequireComponent(typeof(RectTransform))] public abstract class UIBehaviour : MonoBehaviour { }
}

namespace UnityEngine.Assertions {
	public static class Assert { }
}

namespace UnityEngine.UI.Extensions {
	// Placeholder so that the namespace exists.
	public static class ExtensionsNamespace { }
}

namespace UnityEngine.UI {
	using UnityEngine.Events;
	using UnityEngine.EventSystems;

	public abstract class Graphic : UIBehaviour {
		public Color color = Color.white;
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }
		// No fade is drawn: the target colour is taken at once.
		public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) {
			color = useAlpha ? targetColor : new Color(targetColor.r, targetColor.g, targetColor.b, color.a);
		}
	}
	public abstract class MaskableGraphic : Graphic { }

	public class Text : MaskableGraphic {
		public string text = "";
		public int fontSize = 14;
	}
	public class Image : MaskableGraphic {
		public Sprite sprite;
		float fill = 1f;
		public float fillAmount { get { return fill; } set { fill = Mathf.Clamp01(value); } }
	}
	public class RawImage : MaskableGraphic {
		public Texture texture;
	}

	public class Selectable : UIBehaviour {
		public bool interactable = true;
		// Gives keyboard focus; without an on-screen keyboard that has no effect here.
		public void Select() { }
	}
	public class Button : Selectable {
		[System.Serializable]
		public class ButtonClickedEvent : UnityEvent { }
		ButtonClickedEvent clicked = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return clicked; } set { clicked = value; } }
	}
	public class Toggle : Selectable {
		public class ToggleEvent : UnityEvent<bool> { }
		public ToggleEvent onValueChanged = new ToggleEvent();
		bool on;
		// A change of isOn (by the game or by a press) calls the listeners, as in Unity.
		public bool isOn { get { return on; } set { if (on == value) return; on = value; onValueChanged.Invoke(value); } }
	}
	public class InputField : Selectable {
		public string text = "";
	}
	public class ScrollRect : UIBehaviour {
		public RectTransform content;
	}
}
