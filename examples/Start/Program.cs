// The start example: the host's part of the engine. It registers the scenes the boot goes through, runs the frame
// loop, prints the log and what IMGUI, TextMesh and UI texts show, and reads typed input as the device:
//   tap <object name>   a tap on the named object (through the camera, as a touch would)
//   press <label>       a press of the GUI or UI button with that label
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
				case "wait": EngineHost.Run(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture)); break;
				case "quit": Application.Quit(); continue;
				default: Console.WriteLine("commands: tap <object>, press <label>, key <KeyCode>, type <field> <text>, wait <seconds>, quit"); continue;
			}
			Settle();
		}
		EngineHost.SendApplicationMessage("OnApplicationQuit", null);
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
		foreach (GUI.Entry e in GUI.Record) if (e.kind != "Texture") lines.Add("  gui " + e.kind + " \"" + e.text + "\"");
		// 3D texts in view of the main camera or of a camera that takes taps (a HUD camera).
		List<Camera> cams = Object.FindObjectsOfType<TouchToMouseEvent>().Select(x => x.touchCamera ?? x.GetComponent<Camera>()).Append(Camera.main).Where(c => c != null).ToList();
		foreach (TextMesh t in Object.FindObjectsOfType<TextMesh>()) if (!string.IsNullOrEmpty(t.text) && (cams.Count == 0 || cams.Any(c => OnScreen(c.WorldToScreenPoint(t.transform.position))))) lines.Add("  3d \"" + t.text.Replace("\n", " / ") + "\" (" + t.gameObject.name + ")");
		foreach (UnityEngine.UI.Text t in Object.FindObjectsOfType<UnityEngine.UI.Text>()) if (!string.IsNullOrEmpty(t.text)) lines.Add("  ui \"" + t.text.Replace("\n", " / ") + "\" (" + t.gameObject.name + ")");
		return string.Join("\n", lines);
	}

	// The object is named by its name or by the text it shows; one on the screen comes first.
	static void Tap(string name) {
		Camera cam = Camera.main;
		Collider c = cam == null ? null : Object.FindObjectsOfType<Collider>()
			.Where(x => x.gameObject.name == name || x.GetComponentsInChildren<TextMesh>().Any(t => t.text == name))
			.OrderBy(x => OnScreen(cam.WorldToScreenPoint(x.bounds.center)) ? 0 : 1).FirstOrDefault();
		if (c == null) { Console.WriteLine("nothing to tap named " + name); return; }
		Vector3 point = cam.WorldToScreenPoint(c.bounds.center);
		Input.SetMouse(point, true);
		EngineHost.Step();
		Input.SetMouse(point, false);
	}

	static bool OnScreen(Vector3 p) { return p.z >= 0 && p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height; }

	static void TypeText(string arg) {
		string name = arg.Split(' ')[0], text = arg.Substring(name.Length).Trim();
		UnityEngine.UI.InputField field = Object.FindObjectsOfType<UnityEngine.UI.InputField>().FirstOrDefault(f => f.gameObject.activeInHierarchy && f.interactable && f.gameObject.name == name);
		if (field == null) Console.WriteLine("no input field named " + name);
		else field.text = text;
	}

	static void Press(string label) {
		foreach (UnityEngine.UI.Button b in Object.FindObjectsOfType<UnityEngine.UI.Button>()) {
			UnityEngine.UI.Text t = b.GetComponentInChildren<UnityEngine.UI.Text>();
			if (b.interactable && (b.gameObject.name == label || (t != null && t.text == label))) { b.onClick.Invoke(); return; }
		}
		GUI.QueuePress(label);
	}
}
