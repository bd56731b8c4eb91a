// Stand-in for Unity's uGUI components (UnityEngine.UI), UnityEngine.Events, UnityEngine.EventSystems,
// and the namespaces UnityEngine.Assertions and UnityEngine.UI.Extensions that src imports without using their types.
// Nothing is rendered; the components hold the state the game sets. A host clicks a Button with button.onClick.Invoke().
// A UnityEvent also calls the persistent calls that prefab data gives it (target object and method name, as Unity
// serializes them; methods without arguments). The EventSystem hands mouse presses on colliders (raycast through each
// camera with a PhysicsRaycaster) to their objects' pointer handlers, e.g. an EventTrigger with persistent calls.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Events {
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 arg0);
	public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

	[System.Serializable]
	public class UnityEvent {
		readonly List<UnityAction> listeners = new List<UnityAction>();
		[SerializeField] internal PersistentCallGroup m_PersistentCalls = new PersistentCallGroup();
		public void AddListener(UnityAction call) { listeners.Add(call); }
		// Calls the persistent calls, then every listener in the order added; a listener added or removed during the call takes effect next time.
		public void Invoke() {
			foreach (PersistentCall c in m_PersistentCalls.m_Calls.ToArray()) if (c.m_Target) c.Action()();
			foreach (UnityAction a in listeners.ToArray()) a();
		}
	}
	[System.Serializable] class PersistentCallGroup { [SerializeField] internal List<PersistentCall> m_Calls = new List<PersistentCall>(); }
	[System.Serializable] class PersistentCall {
		[SerializeField] internal Object m_Target;
		[SerializeField] internal string m_MethodName;
		internal UnityAction Action() {
			MethodInfo m = m_Target.GetType().GetMethod(m_MethodName, BindingFlags.Instance | BindingFlags.Public, null, System.Type.EmptyTypes, null);
			return (UnityAction)System.Delegate.CreateDelegate(typeof(UnityAction), m_Target, m);
		}
	}
	public class UnityEvent<T0> {
		readonly List<UnityAction<T0>> listeners = new List<UnityAction<T0>>();
		public void AddListener(UnityAction<T0> call) { listeners.Add(call); }
		public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in listeners.ToArray()) a(arg0); }
	}
}

namespace UnityEngine.EventSystems {
	using UnityEngine.Events;

	[RequireComponent(typeof(RectTransform))] public abstract class UIBehaviour : MonoBehaviour { }

	public class BaseEventData { }
	public class PointerEventData : BaseEventData { }
	public interface IPointerDownHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler { void OnPointerUp(PointerEventData eventData); }
	public enum EventTriggerType { PointerDown = 2, PointerUp = 3 }

	public class EventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {
		[System.Serializable] public class TriggerEvent : UnityEvent { }
		[System.Serializable] public class Entry { public EventTriggerType eventID; public TriggerEvent callback = new TriggerEvent(); }
		[SerializeField] List<Entry> m_Delegates = new List<Entry>();
		void Execute(EventTriggerType id) { foreach (Entry e in m_Delegates) if (e.eventID == id) e.callback.Invoke(); }
		public void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown); }
		public void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp); }
	}

	public class PhysicsRaycaster : MonoBehaviour { }

	// Mouse button 0: down goes to the handler on the collider under the pointer (or its parents), up to the same object.
	public class EventSystem : MonoBehaviour {
		GameObject pressed;
		void Update() {
			if (Input.GetMouseButtonDown(0)) {
				pressed = null;
				foreach (PhysicsRaycaster r in FindObjectsOfType<PhysicsRaycaster>()) {
					Camera cam = r.GetComponent<Camera>();
					RaycastHit hit;
					if (cam.isActiveAndEnabled && Physics.Raycast(cam.ScreenPointToRay(Input.mousePosition), out hit, cam.farClipPlane)) { pressed = hit.collider.gameObject; break; }
				}
				IPointerDownHandler down = Handler<IPointerDownHandler>(pressed);
				if (down != null) down.OnPointerDown(new PointerEventData());
			}
			if (Input.GetMouseButtonUp(0) && pressed) {
				IPointerUpHandler up = Handler<IPointerUpHandler>(pressed);
				if (up != null) up.OnPointerUp(new PointerEventData());
				pressed = null;
			}
		}
		static T Handler<T>(GameObject go) where T : class {
			for (Transform t = go ? go.transform : null; t != null; t = t.parent) {
				T h = t.GetComponents<T>().FirstOrDefault();
				if (h != null) return h;
			}
			return null;
		}
	}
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
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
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
