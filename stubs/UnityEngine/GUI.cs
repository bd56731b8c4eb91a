// Stand-in for Unity's immediate-mode GUI (IMGUI): GUI, GUIStyle, GUISkin, GUIContent.
// Nothing is drawn. Every draw call made inside OnGUI is appended to GUI.Record (screen coordinates),
// and GUI.Button answers true once for a button whose label matches a press queued with GUI.QueuePress.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class GUIContent {
		public static GUIContent none = new GUIContent("");
		public string text;
		public Texture image;
		public GUIContent(string text) { this.text = text; }
		internal GUIContent(Texture image) { text = ""; this.image = image; }
	}

	[Serializable]
	public class GUIStyle {
		public static GUIStyle none = new GUIStyle("none");
		public string name;
		public int fontSize;
		public GUIStyle() { name = ""; }
		internal GUIStyle(string name) { this.name = name; }
		public static implicit operator GUIStyle(string name) {
			return name == null ? none : GUI.skin.GetStyle(name);
		}
		// Estimated height of the content wrapped to width: about half an em per character, 1.2 em per line.
		public float CalcHeight(GUIContent content, float width) {
			float em = fontSize > 0 ? fontSize : 16f;
			string text = content == null || content.text == null ? "" : content.text;
			int perLine = width > 0f ? Mathf.Max(1, (int)(width / (em * 0.5f))) : int.MaxValue;
			int lines = 0;
			foreach (string line in text.Split('\n'))
				lines += Mathf.Max(1, (line.Length + perLine - 1) / perLine);
			return lines * em * 1.2f;
		}
	}

	public class GUISkin : ScriptableObject {
		public GUIStyle label = new GUIStyle("label"), button = new GUIStyle("button"), box = new GUIStyle("box");
		public GUIStyle[] customStyles = new GUIStyle[0];
		Dictionary<string, GUIStyle> made = new Dictionary<string, GUIStyle>(StringComparer.OrdinalIgnoreCase);
		// Named styles missing from the skin (e.g. a blank placeholder skin) are made on first use and kept.
		public GUIStyle GetStyle(string styleName) {
			foreach (GUIStyle s in new[] { label, button, box })
				if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			if (customStyles != null)
				foreach (GUIStyle s in customStyles)
					if (s != null && string.Equals(s.name, styleName, StringComparison.OrdinalIgnoreCase)) return s;
			GUIStyle st;
			if (!made.TryGetValue(styleName ?? "", out st)) made[styleName ?? ""] = st = new GUIStyle(styleName ?? "");
			return st;
		}
	}

	public static class GUI {
		public class Entry {
			public string kind, text, style;
			public Rect rect;
			public bool pressed;
			public override string ToString() {
				return kind + " \"" + text + "\"" + (string.IsNullOrEmpty(style) ? "" : " [" + style + "]") + (pressed ? " (pressed)" : "")
					+ " at (" + rect.x + ", " + rect.y + ", " + rect.width + ", " + rect.height + ")";
			}
		}
		class Press { public string label; public int age; }

		// What OnGUI drew in the current frame; cleared by BeginFrame.
		public static readonly List<Entry> Record = new List<Entry>();
		static readonly List<Press> presses = new List<Press>();
		static readonly List<Vector2> origins = new List<Vector2>();
		const int PressLifetime = 3;
		static GUISkin current;

		public static GUISkin skin {
			get { if (current == null) current = ScriptableObject.CreateInstance<GUISkin>(); return current; }
			set { current = value; }
		}
		public static Color color = Color.white, contentColor = Color.white;
		public static int depth;

		// Host: called by the frame loop at the start of each frame. Presses not used within PressLifetime frames drop.
		public static void BeginFrame() {
			Record.Clear();
			origins.Clear();
			foreach (Press p in presses) p.age++;
			presses.RemoveAll(p => p.age > PressLifetime);
		}
		// Host: forget the record, the queued presses and the skin.
		public static void ResetAll() {
			Record.Clear(); origins.Clear(); presses.Clear();
			current = null; color = contentColor = Color.white; depth = 0;
		}
		// Host: press the button with this label (its text, else its image's name, else its style's name) in a coming OnGUI.
		public static void QueuePress(string label) { presses.Add(new Press { label = label ?? "" }); }
		// Host: the labels of the buttons drawn this frame, in draw order.
		public static List<string> ButtonLabels() {
			List<string> labels = new List<string>();
			foreach (Entry e in Record) if (e.kind == "Button") labels.Add(e.text);
			return labels;
		}

		static Entry Add(string kind, Rect r, string text, GUIStyle style) {
			Vector2 o = origins.Count > 0 ? origins[origins.Count - 1] : Vector2.zero;
			Entry e = new Entry { kind = kind, text = text ?? "", style = style == null ? "" : style.name, rect = new Rect(r.x + o.x, r.y + o.y, r.width, r.height) };
			Record.Add(e);
			return e;
		}
		static void Push(float x, float y) {
			Vector2 o = origins.Count > 0 ? origins[origins.Count - 1] : Vector2.zero;
			origins.Add(new Vector2(o.x + x, o.y + y));
		}
		static void Pop() { if (origins.Count > 0) origins.RemoveAt(origins.Count - 1); }

		public static void Label(Rect position, string text) { Add("Label", position, text, skin.label); }
		public static void Label(Rect position, string text, GUIStyle style) { Add("Label", position, text, style); }

		public static bool Button(Rect position, string text) { return Button(position, new GUIContent(text), skin.button); }
		public static bool Button(Rect position, string text, GUIStyle style) { return Button(position, new GUIContent(text), style); }
		public static bool Button(Rect position, Texture image, GUIStyle style) { return Button(position, new GUIContent(image), style); }
		public static bool Button(Rect position, GUIContent content, GUIStyle style) {
			string label = content == null ? "" : content.text ?? "";
			if (label == "" && content != null && content.image != null) label = content.image.name;
			if (label == "" && style != null) label = style.name;
			Entry e = Add("Button", position, label, style);
			Press p = presses.Find(q => q.label == label);
			if (p == null) return false;
			presses.Remove(p);
			return e.pressed = true;
		}

		public static void Box(Rect position, Texture image) { Add("Box", position, image == null ? "" : image.name, skin.box); }
		public static void Box(Rect position, string text, GUIStyle style) { Add("Box", position, text, style); }
		public static void DrawTexture(Rect position, Texture image) { Add("Texture", position, image == null ? "" : image.name, null); }

		public static void BeginGroup(Rect position) { Push(position.x, position.y); }
		public static void EndGroup() { Pop(); }
		// The scroll position is clamped to the content, as the caller would see after dragging.
		public static Vector2 BeginScrollView(Rect position, Vector2 scrollPosition, Rect viewRect) {
			scrollPosition = new Vector2(Mathf.Clamp(scrollPosition.x, 0f, Mathf.Max(0f, viewRect.width - position.width)),
				Mathf.Clamp(scrollPosition.y, 0f, Mathf.Max(0f, viewRect.height - position.height)));
			Push(position.x - scrollPosition.x, position.y - scrollPosition.y);
			return scrollPosition;
		}
		public static void EndScrollView() { Pop(); }
	}
}
