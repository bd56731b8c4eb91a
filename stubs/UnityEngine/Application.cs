// Stand-ins for UnityEngine.Application, Screen, SystemInfo and QualitySettings: static services whose values
// come from environment variables (see each member) and can be set by the host or tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace UnityEngine {
	public static class Application {
		static string Env(string name) { return Environment.GetEnvironmentVariable(name); }
		static string dataFolder;

		// UNITY_PERSISTENT_DATA_PATH, else ~/.local/share/<UNITY_PRODUCT_NAME or "Game">; created on read.
		// The host may also set it (null returns to the environment rule).
		public static string persistentDataPath {
			get {
				string path = dataFolder ?? Env("UNITY_PERSISTENT_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", Env("UNITY_PRODUCT_NAME") ?? "Game");
				Directory.CreateDirectory(path);
				return path;
			}
			set { dataFolder = value; }
		}
		public static bool isEditor = Env("UNITY_IS_EDITOR") == "1";
		public static RuntimePlatform platform = Enum.TryParse(Env("UNITY_PLATFORM"), out RuntimePlatform p) ? p : RuntimePlatform.LinuxPlayer;
		public static NetworkReachability internetReachability = Env("UNITY_OFFLINE") == "1" ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
		public static int targetFrameRate = -1;
		public static string version = Env("UNITY_APP_VERSION") ?? "1.5.0";

		// Host: every URL the game asked to open, in order; quit requests.
		public static readonly List<string> openedUrls = new List<string>();
		public static bool quitRequested;
		public static event Action quitting;

		public static void OpenURL(string url) {
			Debug.Log("Application.OpenURL: " + url);
			openedUrls.Add(url);
		}
		public static void Quit() {
			quitRequested = true;
			quitting?.Invoke();
		}
		public static void LoadLevel(string name) { UnityEngine.SceneManagement.SceneManager.LoadScene(name); }
	}

	public static class Screen {
		public static int width = 1280, height = 720;
		public static ScreenOrientation orientation = ScreenOrientation.LandscapeLeft;
		public static bool autorotateToPortrait = true, autorotateToPortraitUpsideDown = true, autorotateToLandscapeLeft = true, autorotateToLandscapeRight = true;
	}

	public static class SystemInfo {
		public static string deviceModel = Environment.GetEnvironmentVariable("UNITY_DEVICE_MODEL") ?? "PC";
		public static string operatingSystem => RuntimeInformation.OSDescription;
	}

	public static class QualitySettings {
		static int level = 2;
		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { level = index; }
	}
}
