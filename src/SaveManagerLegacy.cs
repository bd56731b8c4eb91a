/*
 * The old keyed save, read only to carry old saves over: typed values by key (missing ones read as
 * "", 0, false or zero), and whole save files in the persistent data folder (the graveyard).
 */
using System.IO;
using UnityEngine;

namespace SaveManagers {
	public class SaveManagerLegacy {
		SaveManager.GameSaveData data = new SaveManager.GameSaveData();

		public string GetString(string key) {
			string value;
			return data.strings.TryGetValue(key, out value) && value != null ? value : string.Empty;
		}

		public int GetInt(string key) {
			int value;
			data.integers.TryGetValue(key, out value);
			return value;
		}

		public bool GetBool(string key) {
			bool value;
			data.booleans.TryGetValue(key, out value);
			return value;
		}

		public Vector3 GetVector3(string key) {
			Vector3 value;
			return data.vector3s.TryGetValue(key, out value) ? value : Vector3.zero;
		}

		public bool HasString(string key) {
			return data.strings.ContainsKey(key);
		}

		public bool HasInt(string key) {
			return data.integers.ContainsKey(key);
		}

		public bool HasVector3(string key) {
			return data.vector3s.ContainsKey(key);
		}

		public static bool FileExists(string name) {
			return File.Exists(FilePath(name));
		}

		public static string ReadFileContents(string name) {
			return File.ReadAllText(FilePath(name));
		}

		public static void WriteSaveFile(string name, string contents) {
			File.WriteAllText(FilePath(name), contents);
		}

		static string FilePath(string name) {
			return Path.Combine(Application.persistentDataPath, name);
		}
	}
}
