// Stands in for GooglePlayDownloader (the Android expansion-file (OBB) helper; Init is the game's local addition), with
// only what src calls, as on a device without expansion files: RunningOnAndroid is true only when Application.platform
// is Android, and then there is no external storage, so GetExpansionFilePath gives null and nothing is fetched.
using UnityEngine;

public static class GooglePlayDownloader {
	public static void Init(string publicKey) { }

	public static bool RunningOnAndroid() { return Application.platform == RuntimePlatform.Android; }

	// Null: no external storage holds expansion files here.
	public static string GetExpansionFilePath() { return null; }

	// The main OBB file in the expansion folder, or null while there is none.
	public static string GetMainOBBPath(string expansionFilePath) {
		if (string.IsNullOrEmpty(expansionFilePath) || !System.IO.Directory.Exists(expansionFilePath)) return null;
		string[] found = System.IO.Directory.GetFiles(expansionFilePath, "main.*.obb");
		return found.Length > 0 ? found[0] : null;
	}

	public static void FetchOBB() { Debug.Log("GooglePlayDownloader: no expansion files to fetch on this platform"); }
}
