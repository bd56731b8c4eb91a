// Stands in for LeanTween (the tweening asset: LeanTween, LTDescr, LTEvent, LeanTweenType), with only what src calls.
// Tweens run over the engine loop's frames (ThirdPartyDriver), in scaled time unless setUseEstimatedTime(true); after
// `delay` they take their start value, fire onStart, ease linearly by default, end exactly on the target and fire
// onComplete once. cancel stops them where they stand without onComplete. The event listeners of addListener and
// dispatchEvent are kept per event id, within EVENTS_MAX ids and LISTENERS_MAX listeners per id.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { easeInQuad, easeOutQuad, easeOutCirc, easeOutQuint }

public class LTEvent {
	public object data;
	internal LTEvent(object data) { this.data = data; }
}

public class LTDescr {
	internal readonly Tween tween;
	internal LTDescr(Tween tween) { this.tween = tween; }

	public int uniqueId { get { return tween.id; } }
	public float delay { get { return tween.delay; } set { tween.delay = value; } }
	public Action onStart { get { return tween.onStart; } set { tween.onStart = value; } }
	public Action onComplete { get { return tween.onComplete; } set { tween.onComplete = value; } }

	public LTDescr setDelay(float delay) { tween.delay = delay; return this; }
	public LTDescr setOnComplete(Action onComplete) { tween.onComplete = onComplete; return this; }
	public LTDescr setUseEstimatedTime(bool useEstimatedTime) { tween.unscaled = useEstimatedTime; return this; }
	public LTDescr setRepeat(int repeat) { tween.legs = repeat; return this; }

	// Every repeat runs the other way; with no setRepeat before it, it goes back and forth for ever.
	public LTDescr setLoopPingPong() {
		tween.pingPong = true;
		if (tween.legs == 1) tween.legs = -1;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease) {
		switch (ease) {
			case LeanTweenType.easeInQuad: tween.ease = t => t * t; break;
			case LeanTweenType.easeOutQuad: tween.ease = t => 1f - (1f - t) * (1f - t); break;
			case LeanTweenType.easeOutCirc: tween.ease = Tween.OutCirc; break;
			case LeanTweenType.easeOutQuint: tween.ease = t => 1f - (float)Math.Pow(1f - t, 5); break;
		}
		return this;
	}
}

public class LeanTween {
	public static int LISTENERS_MAX = 10;
	public static int EVENTS_MAX = 10;
	static readonly Dictionary<int, List<KeyValuePair<GameObject, Action<LTEvent>>>> listeners = new Dictionary<int, List<KeyValuePair<GameObject, Action<LTEvent>>>>();

	static LTDescr Make(UnityEngine.Object owner, GameObject target, Action begin, Action<float> apply, float time) {
		var t = new Tween(owner, target, false);
		t.time = time;
		t.begin = begin;
		t.apply = apply;
		return new LTDescr(t);
	}

	static float Mix(float a, float b, float p) { return a + (b - a) * p; }

	public static LTDescr alphaCanvas(CanvasGroup group, float to, float time) {
		float from = 0f;
		return Make(group, group.gameObject, () => from = group.alpha, p => group.alpha = Mix(from, to, p), time);
	}

	// Fades the UI graphic (Image, Text...) on the RectTransform's object.
	public static LTDescr alpha(RectTransform rect, float to, float time) {
		Graphic g = rect.GetComponent<Graphic>();
		float from = 0f;
		return Make(rect, rect.gameObject, () => from = g != null ? g.color.a : 1f, p => {
			if (g == null) return;
			Color c = g.color;
			c.a = Mix(from, to, p);
			g.color = c;
		}, time);
	}

	public static LTDescr move(GameObject go, Vector3 to, float time) {
		Transform tr = go.transform;
		Vector3 from = Vector3.zero;
		return Make(go, go, () => from = tr.position, p => tr.position = from + (to - from) * p, time);
	}

	public static LTDescr moveLocalX(GameObject go, float to, float time) {
		Transform tr = go.transform;
		float from = 0f;
		return Make(go, go, () => from = tr.localPosition.x, p => {
			Vector3 v = tr.localPosition;
			v.x = Mix(from, to, p);
			tr.localPosition = v;
		}, time);
	}

	public static LTDescr moveY(GameObject go, float to, float time) {
		Transform tr = go.transform;
		float from = 0f;
		return Make(go, go, () => from = tr.position.y, p => {
			Vector3 v = tr.position;
			v.y = Mix(from, to, p);
			tr.position = v;
		}, time);
	}

	public static LTDescr value(GameObject go, Action<float> callOnUpdate, float from, float to, float time) {
		return Make(go, go, null, p => callOnUpdate(Mix(from, to, p)), time);
	}

	public static LTDescr value(GameObject go, Action<Vector3> callOnUpdate, Vector3 from, Vector3 to, float time) {
		return Make(go, go, null, p => callOnUpdate(from + (to - from) * p), time);
	}

	public static void cancel(GameObject go) {
		Tween.Cancel(t => !t.byITween && t.target == go);
	}

	public static void cancel(int uniqueId) {
		Tween.Cancel(t => !t.byITween && t.id == uniqueId);
	}

	public static void addListener(GameObject caller, int eventId, Action<LTEvent> callback) {
		List<KeyValuePair<GameObject, Action<LTEvent>>> list;
		if (!listeners.TryGetValue(eventId, out list)) listeners[eventId] = list = new List<KeyValuePair<GameObject, Action<LTEvent>>>();
		list.RemoveAll(l => l.Key == null);
		if (eventId < 0 || eventId >= EVENTS_MAX || list.Count >= LISTENERS_MAX) {
			Debug.LogError("LeanTween.addListener: no room for a listener of event " + eventId + " (EVENTS_MAX " + EVENTS_MAX + ", LISTENERS_MAX " + LISTENERS_MAX + ")");
			return;
		}
		list.Add(new KeyValuePair<GameObject, Action<LTEvent>>(caller, callback));
	}

	public static void dispatchEvent(int eventId) {
		dispatchEvent(eventId, null);
	}

	// Calls every listener of the id whose object still exists.
	public static void dispatchEvent(int eventId, object data) {
		List<KeyValuePair<GameObject, Action<LTEvent>>> list;
		if (!listeners.TryGetValue(eventId, out list)) return;
		foreach (var l in list.ToArray()) if (l.Key != null) l.Value(new LTEvent(data));
	}
}
