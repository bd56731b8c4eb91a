// Stands in for the native plugin threads and hidden manager objects of the third-party assets (the tween engines of
// iTween and LeanTween, the billing services, Cognito Sync, the screenshot plugin): one hidden MonoBehaviour, created on
// demand and kept across scene loads, whose Update runs callbacks queued for a later frame and advances running tweens.
// EngineHost.Reset destroys it, and with it every pending callback and tween; the next use creates a new one.
using System;
using System.Collections.Generic;
using UnityEngine;

internal class ThirdPartyDriver : MonoBehaviour {
	static ThirdPartyDriver instance;
	readonly List<KeyValuePair<int, Action>> later = new List<KeyValuePair<int, Action>>();
	internal readonly List<Tween> tweens = new List<Tween>();

	internal static ThirdPartyDriver Instance {
		get {
			if (instance == null) {
				var go = new GameObject("~ThirdPartyDriver");
				DontDestroyOnLoad(go);
				instance = go.AddComponent<ThirdPartyDriver>();
			}
			return instance;
		}
	}

	internal static ThirdPartyDriver Existing { get { return instance == null ? null : instance; } }

	// Runs the action on the main thread in a later frame than the current one (as a store or SDK answers).
	internal static void Later(Action action) {
		Instance.later.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
	}

	void Update() {
		int now = Time.frameCount;
		var due = later.FindAll(p => p.Key < now);
		later.RemoveAll(p => p.Key < now);
		foreach (var p in due) Guard(p.Value);
		foreach (var t in tweens.ToArray()) {
			if (t.dead) continue;
			if (t.owner == null) { t.dead = true; continue; }
			bool running = false;
			Guard(() => running = t.Advance(t.unscaled ? Time.unscaledDeltaTime : Time.deltaTime));
			if (!running) t.dead = true;
		}
		tweens.RemoveAll(t => t.dead);
	}

	// A callback that throws is reported as the engine reports script errors, and the rest still run.
	static void Guard(Action action) {
		try { action(); } catch (Exception e) { EngineHost.errors.Add(e); Debug.LogException(e); }
	}
}

// One running tween of iTween or LeanTween: waits out its delay, captures its start value, then eases a 0..1 progress
// over `time` seconds through `apply`, leg after leg (ping-pong legs run backwards), and fires onComplete once at the end.
internal class Tween {
	static int nextId = 1;
	internal readonly int id = nextId++;
	internal UnityEngine.Object owner;
	internal GameObject target;
	internal bool byITween, unscaled, begun, dead, pingPong, backwards;
	internal float time, delay, elapsed;
	internal int legs = 1;
	internal Func<float, float> ease = t => t;
	internal Action begin, onStart, onComplete;
	internal Action<float> apply;

	internal Tween(UnityEngine.Object owner, GameObject target, bool byITween) {
		this.owner = owner;
		this.target = target;
		this.byITween = byITween;
		ThirdPartyDriver.Instance.tweens.Add(this);
	}

	// Returns false once finished.
	internal bool Advance(float dt) {
		if (delay > 0f) {
			delay -= dt;
			if (delay > 0f) return true;
			dt = -delay;
			delay = 0f;
		}
		if (!begun) {
			begun = true;
			if (begin != null) begin();
			if (onStart != null) onStart();
		}
		elapsed += dt;
		while (time <= 0f || elapsed >= time) {
			apply(ease(backwards ? 0f : 1f));
			if (legs > 0 && --legs == 0) {
				if (onComplete != null) onComplete();
				return false;
			}
			if (time <= 0f) return true;
			elapsed -= time;
			if (pingPong) backwards = !backwards;
		}
		float p = elapsed / time;
		apply(ease(backwards ? 1f - p : p));
		return true;
	}

	internal static void Cancel(Predicate<Tween> which) {
		var d = ThirdPartyDriver.Existing;
		if (d == null) return;
		foreach (var t in d.tweens) if (!t.dead && which(t)) t.dead = true;
	}

	// Angle interpolation the short way round, as rotation tweens do.
	internal static float LerpAngle(float a, float b, float t) {
		float d = ((b - a) % 360f + 540f) % 360f - 180f;
		return a + d * t;
	}

	internal static float OutCirc(float t) { return (float)Math.Sqrt(1f - (t - 1f) * (t - 1f)); }
	internal static float InCirc(float t) { return 1f - (float)Math.Sqrt(1f - t * t); }
}
