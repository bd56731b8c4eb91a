// Stand-in for UnityEngine.PlayerPrefs: a key store kept as JSON in Application.persistentDataPath/PlayerPrefs.json.
// Loaded on first use (and again when the folder changes or after Reload()); written on every change and on Save().
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	public static class PlayerPrefs {
		static Dictionary<string, object> store;
		static string loadedPath;

		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");

		// Host/tests: forget the in-memory copy so the next access reads the file again.
		public static void Reload() { store = null; }

		static Dictionary<string, object> Store {
			get {
				string path = FilePath;
				if (store != null && path == loadedPath) return store;
				store = new Dictionary<string, object>();
				loadedPath = path;
				if (File.Exists(path)) {
					try {
						foreach (var p in JObject.Parse(File.ReadAllText(path)).Properties()) {
							if (p.Value.Type == JTokenType.Integer) store[p.Name] = (int)p.Value;
							else if (p.Value.Type == JTokenType.Float) store[p.Name] = (float)p.Value;
							else if (p.Value.Type == JTokenType.String) store[p.Name] = (string)p.Value;
						}
					} catch (JsonException e) {
						Debug.LogWarning("PlayerPrefs: unreadable " + path + ": " + e.Message);
					}
				}
				return store;
			}
		}

		static T Get<T>(string key, T defaultValue) {
			object v;
			return Store.TryGetValue(key, out v) && v is T ? (T)v : defaultValue;
		}

		static void Set(string key, object value) { Store[key] = value; Save(); }

		public static bool HasKey(string key) { return Store.ContainsKey(key); }
		public static int GetInt(string key) { return Get(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static float GetFloat(string key, float defaultValue) { return Get(key, defaultValue); }
		public static string GetString(string key) { return Get(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static void SetFloat(string key, float value) { Set(key, value); }
		public static void SetString(string key, string value) { Set(key, value ?? ""); }
		public static void DeleteKey(string key) { if (Store.Remove(key)) Save(); }
		public static void DeleteAll() { Store.Clear(); Save(); }

		public static void Save() {
			var o = new JObject();
			foreach (var kv in Store) o[kv.Key] = kv.Value is int ? new JValue((int)kv.Value) : kv.Value is float ? new JValue((float)kv.Value) : new JValue((string)kv.Value);
			string tmp = loadedPath + ".tmp";
			File.WriteAllText(tmp, o.ToString(Formatting.Indented));
			File.Move(tmp, loadedPath, true);
		}
	}
}
