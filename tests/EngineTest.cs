using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in keeps global state (objects, time, scenes, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the tests: a fresh engine and an empty persistentDataPath for each test.</summary>
public abstract class EngineTest : IDisposable {
	protected readonly string dataPath;

	protected EngineTest() {
		dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Amazon.CognitoIdentity.CognitoCloud.Folder = Path.Combine(dataPath, "cloud");
		UnityEngine.Analytics.Analytics.loggedEvents.Clear();
		Prime31.FlurryAnalytics.loggedEvents.Clear();
		EngineHost.Reset();
		PlayerPrefs.Reload();
		UnityEngine.Random.InitState(12345);
		// The game's own statics that a fresh start has at their defaults.
		Game.IsPaused = false;
		while (!ScreenManager.RenderOnGUI) ScreenManager.RenderOnGUI = true;
		LoadingScreen.SetLoading(false);
	}

	public virtual void Dispose() {
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
