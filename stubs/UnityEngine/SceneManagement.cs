// Stand-in for UnityEngine.SceneManagement: scenes are what the host registered under a name and build index
// (EngineHost.RegisterScene); loading one unloads the objects DontDestroyOnLoad did not keep and runs its build
// action as a scene load. Not Unity's code; written from the callers in src/.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single = 0 }

	public struct Scene {
		internal string sceneName;
		public string name { get { return sceneName; } }
	}

	public class SceneManager {
		class Entry { public string name; public int index; public Action build; }
		static readonly List<Entry> scenes = new List<Entry>();
		static Scene active = new Scene { sceneName = "" };
		static Entry pending;
		public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
		public static event UnityAction<Scene, Scene> activeSceneChanged;

		internal static void Register(string name, int index, Action build) {
			scenes.RemoveAll(e => e.name == name || e.index == index);
			scenes.Add(new Entry { name = name, index = index, build = build });
		}
		internal static void ResetAll() {
			scenes.Clear();
			pending = null;
			active = new Scene { sceneName = "" };
			sceneLoaded = null;
			activeSceneChanged = null;
		}

		public static Scene GetActiveScene() { return active; }
		public static void LoadScene(string sceneName) { Queue(scenes.Find(s => s.name == sceneName), sceneName); }
		public static void LoadScene(int sceneBuildIndex) { Queue(scenes.Find(s => s.index == sceneBuildIndex), "#" + sceneBuildIndex); }
		static void Queue(Entry e, string what) {
			if (e == null) { Debug.LogError("Scene '" + what + "' couldn't be loaded because it has not been added to the build settings."); return; }
			pending = e;
		}

		/// <summary>Loads the scene requested during the last frame (called by the frame loop, or by the host at once).</summary>
		public static void ProcessPending() {
			if (pending == null) return;
			Entry e = pending;
			pending = null;
			EngineHost.UnloadSceneObjects();
			Scene old = active;
			active = new Scene { sceneName = e.name };
			EngineHost.ActiveSceneName = e.name;
			EngineHost.levelLoadTime = Time.time;
			Debug.Log("[Scene] loading " + e.name);
			if (e.build != null) EngineHost.Build(e.build);
			if (sceneLoaded != null) sceneLoaded(active, LoadSceneMode.Single);
			if (activeSceneChanged != null) activeSceneChanged(old, active);
		}
	}
}
