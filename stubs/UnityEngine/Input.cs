// Stand-in for UnityEngine.Input: keys, mouse and touches as the host feeds them. The frame loop calls NewFrame()
// at the start of each frame; it turns the host's requests into this frame's held/down/up states.
using System.Collections.Generic;

namespace UnityEngine {
	public static class Input {
		// Keys are stored by KeyCode value; mouse button b as -1-b.
		static readonly HashSet<int> wanted = new HashSet<int>(), pulses = new HashSet<int>();
		static HashSet<int> held = new HashSet<int>(), down = new HashSet<int>(), up = new HashSet<int>();
		static Touch[] touchList = new Touch[0];

		public static Vector3 mousePosition;
		// A phone or tablet has a touch screen; the desktop player does not.
		public static bool touchSupported { get { return Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer; } }

		// Host API.
		public static void PressKey(KeyCode key) { pulses.Add((int)key); }
		public static void SetKey(KeyCode key, bool pressed) { Want((int)key, pressed); }
		public static void SetTouches(Touch[] touches) { touchList = touches ?? new Touch[0]; }
		public static void SetMouse(Vector3 position, bool button0) { mousePosition = position; Want(-1, button0); }
		public static void Click(Vector3 position) { mousePosition = position; pulses.Add(-1); }
		public static void Clear() {
			wanted.Clear(); pulses.Clear(); held.Clear(); down.Clear(); up.Clear();
			touchList = new Touch[0];
			mousePosition = Vector3.zero;
		}
		// Start of a frame: a pulse is held for exactly one frame; down/up are the changes since the last frame.
		public static void NewFrame() {
			var now = new HashSet<int>(wanted);
			now.UnionWith(pulses);
			pulses.Clear();
			down = new HashSet<int>(now); down.ExceptWith(held);
			up = new HashSet<int>(held); up.ExceptWith(now);
			held = now;
		}
		static void Want(int code, bool on) { if (on) wanted.Add(code); else wanted.Remove(code); }

		public static bool GetKey(KeyCode key) { return held.Contains((int)key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains((int)key); }
		public static bool GetKeyUp(KeyCode key) { return up.Contains((int)key); }
		public static bool anyKey => held.Count > 0;
		public static bool GetMouseButton(int button) { return held.Contains(-1 - button); }
		public static bool GetMouseButtonDown(int button) { return down.Contains(-1 - button); }
		public static bool GetMouseButtonUp(int button) { return up.Contains(-1 - button); }
		public static int touchCount => touchList.Length;
		public static Touch[] touches => (Touch[])touchList.Clone();
	}
}
