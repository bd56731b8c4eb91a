// The start example: the host's part of the engine. It registers the scenes the boot goes through, runs the frame
// loop, prints the log and what IMGUI, TextMesh and UI texts show, and reads typed input as the device:
//   tap <object name>   a tap on the named object (through the camera that shows it, as a touch would)
//   press <label>       a press of the GUI or UI button (or UI toggle) with that label, as the screen prints it
//   drag <object> <dx> <dy>  a press on the named object, the pointer moved by dx, dy pixels over a few frames, a release
//   key <KeyCode>       a key press
//   type <field> <text> the named input field on the screen gets the text (as typing it would)
//   wait <seconds>      let time pass
//   quit
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.SceneManagement;

public static class Program {
	static string lastScreen = "";

	public static int Main(string[] args) {
		Debug.echo = false;
		Debug.logged += line => Console.WriteLine("log: " + line);
		// The accounts, messages and leaderboard servers: a local stand-in on this machine (the game's URL settings point at it).
		Servers.LocalServer server = new Servers.LocalServer(8642, System.IO.Path.Combine(Application.persistentDataPath, "local-server.json")).SetEnvironment();
		server.MailSent += m => Console.WriteLine("mail to " + m.to + ": " + m.subject + " " + m.link);
		Scenes.RegisterAll();
		SceneManager.LoadScene(0);
		Settle();
		string command;
		while (!Application.quitRequested && (command = Console.ReadLine()) != null) {
			command = command.Trim();
			if (command.Length == 0) continue;
			Console.WriteLine("> " + command);
			string verb = command.Split(' ')[0].ToLowerInvariant(), arg = command.Substring(verb.Length).Trim();
			switch (verb) {
				case "tap": Tap(arg); break;
				case "press": Press(arg); break;
				case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true)); break;
				case "type": TypeText(arg); break;
				case "drag": Drag(arg); break;
				case "wait": EngineHost.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "quit": Application.Quit(); continue;
				default: Console.WriteLine("commands: tap <object>, press <label>, drag <object> <dx> <dy>, key <KeyCode>, type <field> <text>, wait <seconds>, quit"); continue;
			}
			Settle();
		}
		EngineHost.Quit();
		return 0;
	}

	/// <summary>Runs frames until the screen stops changing for three seconds (or 20 s pass), then prints it.</summary>
	static void Settle() {
		string last = null;
		int still = 0;
		for (int i = 0; i < 600 && still < 90 && !Application.quitRequested; i++) {
			EngineHost.Step();
			string screen = Screen();
			still = screen == last ? still + 1 : 0;
			last = screen;
		}
		if (last != lastScreen) Console.WriteLine(last);
		lastScreen = last;
	}

	static string Screen() {
		List<string> lines = new List<string> { "== scene " + SceneManager.GetActiveScene().name };
		foreach (GUI.Entry e in GUI.Record) if (e.kind != "Texture") lines.Add("  gui " + e.kind + " \"" + Shown(e.text) + "\"");
		// 3D texts (whose renderer is not turned off) in view of the main camera or of a camera that takes taps (a HUD camera).
		List<Camera> cams = Cameras();
		foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>()) if (!string.IsNullOrEmpty(t.text) && (t.GetComponent<Renderer>() == null || t.GetComponent<Renderer>().enabled) && (cams.Count == 0 || cams.Any(c => OnScreen(c.WorldToScreenPoint(t.transform.position))))) lines.Add("  3d \"" + Shown(t.text) + "\" (" + t.gameObject.name + ")");
		foreach (UnityEngine.UI.Text t in Object.FindObjectsOfType<UnityEngine.UI.Text>()) if (!string.IsNullOrEmpty(t.text)) lines.Add("  ui \"" + Shown(t.text) + "\" (" + t.gameObject.name + ")");
		foreach (UnityEngine.UI.Toggle t in Object.FindObjectsOfType<UnityEngine.UI.Toggle>()) {
			UnityEngine.UI.Text label = t.GetComponentInChildren<UnityEngine.UI.Text>();
			lines.Add("  toggle \"" + (label != null ? label.text : t.gameObject.name) + "\" " + (t.isOn ? "on" : "off"));
		}
		return string.Join("\n", lines);
	}

	// A text as the screen prints it: its lines joined by " / ".
	static string Shown(string text) { return text.Replace("\n", " / "); }

	// The cameras that take taps (a HUD camera is in front of the world), then the main camera.
	static List<Camera> Cameras() {
		return Object.FindObjectsOfType<TouchToMouseEvent>().Select(x => x.touchCamera ?? x.GetComponent<Camera>())
			.Concat(Object.FindObjectsOfType<UnityEngine.EventSystems.PhysicsRaycaster>().Select(r => r.GetComponent<Camera>())).Append(Camera.main).Where(c => c != null && c.isActiveAndEnabled).Distinct().ToList();
	}

	// The object is named by its name or by the text it shows; it is aimed at through the front-most camera that shows it
	// (one whose ray at that point reaches it first); one on the screen comes first.
	static bool Aim(string name, out Vector3 point) {
		point = Vector3.zero;
		List<Camera> cams = Cameras();
		Collider[] found = Object.FindObjectsOfType<Collider>()
			.Where(x => x.gameObject.name == name || x.GetComponentsInChildren<TextMesh>().Any(t => Shown(t.text) == name)).ToArray();
		foreach (bool hitFirst in new[] { true, false })
			foreach (Collider c in found)
				foreach (Camera cam in cams) {
					Vector3 p = cam.WorldToScreenPoint(c.bounds.center);
					RaycastHit hit;
					if (OnScreen(p) && (!hitFirst || (Physics.Raycast(cam.ScreenPointToRay(p), out hit, cam.farClipPlane) && hit.collider == c))) { point = p; return true; }
				}
		if (found.Length == 0 || cams.Count == 0) { Console.WriteLine("nothing to tap named " + name); return false; }
		point = cams[cams.Count - 1].WorldToScreenPoint(found[0].bounds.center);
		return true;
	}

	static void Tap(string name) {
		Vector3 point;
		if (!Aim(name, out point)) return;
		Input.SetMouse(point, true);
		EngineHost.Step();
		Input.SetMouse(point, false);
	}

	// drag <object> <dx> <dy>: press on the object, move the pointer in ten frames, release.
	static void Drag(string arg) {
		string[] parts = arg.Split(' ');
		if (parts.Length < 3) { Console.WriteLine("drag <object> <dx> <dy>"); return; }
		System.Globalization.CultureInfo inv = System.Globalization.CultureInfo.InvariantCulture;
		Vector3 point, move = new Vector3(float.Parse(parts[parts.Length - 2], inv), float.Parse(parts[parts.Length - 1], inv), 0);
		if (!Aim(string.Join(" ", parts.Take(parts.Length - 2)), out point)) return;
		Input.SetMouse(point, true);
		EngineHost.Step();
		for (int i = 1; i <= 10; i++) {
			Input.SetMouse(point + move * (i / 10f), true);
			EngineHost.Step();
		}
		Input.SetMouse(point + move, false);
	}

	static bool OnScreen(Vector3 p) { return p.z >= 0 && p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height; }

	static void TypeText(string arg) {
		string name = arg.Split(' ')[0], text = arg.Substring(name.Length).Trim();
		UnityEngine.UI.InputField field = Object.FindObjectsOfType<UnityEngine.UI.InputField>().FirstOrDefault(f => f.gameObject.activeInHierarchy && f.interactable && f.gameObject.name == name);
		if (field == null) Console.WriteLine("no input field named " + name);
		else field.text = text;
	}

	static void Press(string label) {
		foreach (UnityEngine.UI.Selectable b in Object.FindObjectsOfType<UnityEngine.UI.Selectable>()) {
			UnityEngine.UI.Text t = b.GetComponentInChildren<UnityEngine.UI.Text>();
			if (!b.interactable || !(b.gameObject.name == label || (t != null && Shown(t.text) == label))) continue;
			if (b is UnityEngine.UI.Button) { ((UnityEngine.UI.Button)b).onClick.Invoke(); return; }
			if (b is UnityEngine.UI.Toggle) { ((UnityEngine.UI.Toggle)b).isOn = !((UnityEngine.UI.Toggle)b).isOn; return; }
		}
		GUI.QueuePress(GUI.ButtonLabels().FirstOrDefault(l => Shown(l) == label) ?? label);
	}
}
