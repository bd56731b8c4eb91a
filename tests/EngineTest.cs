using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

// The engine stand-in keeps global state (objects, time, scenes, PlayerPrefs): tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Base of the tests: a fresh engine, the program's statics as a new run has them, and an empty persistentDataPath.</summary>
public abstract class EngineTest : IDisposable {
	protected readonly string dataPath;
	// The static fields of the game and the stand-ins as the program starts: plain values, strings and nulls.
	static List<KeyValuePair<FieldInfo, object>> startStatics;

	protected EngineTest() {
		// Web requests of the test before (a fight's leaderboard score) end first: the statics restored below
		// include WWW's count of pending requests, and a server test's server then starts afresh.
		for (int i = 0; i < 400 && WWW.pendingRequests > 0; i++) System.Threading.Thread.Sleep(5);
		EngineHost.Reset();
		RestoreStatics();
		dataPath = Path.Combine(Path.GetTempPath(), "gametest-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(dataPath);
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", dataPath);
		Amazon.CognitoIdentity.CognitoCloud.Folder = Path.Combine(dataPath, "cloud");
		UnityEngine.Analytics.Analytics.loggedEvents.Clear();
		Prime31.FlurryAnalytics.loggedEvents.Clear();
		PlayerPrefs.Reload();
		UnityEngine.Random.InitState(12345);
	}

	/// <summary>A tap on the object as the device gives it: press and release over it, seen through the main camera.</summary>
	protected static void Tap(GameObject target) {
		Vector3 point = Camera.main.WorldToScreenPoint(target.GetComponent<Collider>().bounds.center);
		Input.SetMouse(point, true);
		EngineHost.Step();
		Input.SetMouse(point, false);
		EngineHost.Step(2);
	}

	static void RestoreStatics() {
		if (startStatics == null) {
			startStatics = new List<KeyValuePair<FieldInfo, object>>();
			foreach (Assembly a in new[] { typeof(Player).Assembly, typeof(EngineHost).Assembly })
				foreach (Type t in a.GetTypes().Where(t => !t.ContainsGenericParameters))
					foreach (FieldInfo f in t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (f.IsLiteral || f.IsInitOnly) continue;
						object v = f.GetValue(null);
						if (v == null || v is string || v.GetType().IsValueType) startStatics.Add(new KeyValuePair<FieldInfo, object>(f, v));
					}
		}
		foreach (var pair in startStatics) pair.Key.SetValue(null, pair.Value);
	}

	public virtual void Dispose() {
		string errors = string.Join("\n", EngineHost.errors.Select(e => e.GetType().Name + ": " + e.Message + " " + e.StackTrace.Split('\n')[0]));
		EngineHost.Reset();
		if (errors.Length > 0) throw new Exception("script errors:\n" + errors);
		try { Directory.Delete(dataPath, true); } catch (IOException) { }
	}
}
