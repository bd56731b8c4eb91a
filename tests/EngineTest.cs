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
		// The game's statics that would outlive a run: each test starts the program afresh.
		Reset(typeof(Game), "isPaused", false);
		Reset(typeof(ScreenManager), "_renderOnGUI", true);
		Reset(typeof(ScreenManager), "_renderOnGUILockCount", 0);
		Reset(typeof(SoundManager), "soundsOnLoaded", false);
		Reset(typeof(UnlockManager), "instance", null);
		Reset(typeof(LoadingScreen), "<loading>k__BackingField", false);
	}

	static void Reset(Type type, string field, object value) {
		type.GetField(field, System.Reflection.BindingFlags.Static | System.Reflection.BindingFlags.NonPublic).SetValue(null, value);
	}

	public virtual void Dispose() {
		EngineHost.Reset();
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
