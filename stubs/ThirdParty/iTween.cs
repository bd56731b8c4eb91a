// Stands in for iTween (the tweening asset: global class iTween with its nested EaseType) and for iTweenEvent (its
// visual-editor component). Only what src calls: Hash, MoveTo, MoveBy, RotateTo and Stop. Tweens run over the engine
// loop's frames (ThirdPartyDriver), start from the value at their first frame, end exactly on the target, and use
// iTween's default ease (out-expo) unless "easetype" says otherwise.
using System;
using System.Collections;
using UnityEngine;

public class iTween {
	public enum EaseType { easeInCirc, easeOutCirc }

	public static Hashtable Hash(params object[] args) {
		var h = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) h[args[i]] = args[i + 1];
		return h;
	}

	// Keys: "position" (Vector3), "time" (int or float seconds, default 1), "islocal" (bool), "easetype" (EaseType).
	public static void MoveTo(GameObject target, Hashtable args) {
		bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
		Vector3 to = (Vector3)args["position"];
		Transform tr = target.transform;
		Vector3 from = Vector3.zero;
		Start(target, args, () => from = local ? tr.localPosition : tr.position, p => {
			Vector3 v = from + (to - from) * p;
			if (local) tr.localPosition = v; else tr.position = v;
		});
	}

	public static void MoveTo(GameObject target, Vector3 position, float time) {
		MoveTo(target, Hash("position", position, "time", time));
	}

	// Moves by an offset in the object's own axes (iTween's default space for MoveBy).
	public static void MoveBy(GameObject target, Vector3 amount, float time) {
		Transform tr = target.transform;
		Vector3 from = Vector3.zero, to = Vector3.zero;
		Start(target, Hash("time", time), () => { from = tr.position; to = from + tr.rotation * amount; }, p => tr.position = from + (to - from) * p);
	}

	// Keys as MoveTo, with "rotation" (euler angles) instead of "position"; each angle turns the short way round.
	public static void RotateTo(GameObject target, Hashtable args) {
		bool local = args.ContainsKey("islocal") && (bool)args["islocal"];
		Vector3 to = (Vector3)args["rotation"];
		Transform tr = target.transform;
		Vector3 from = Vector3.zero;
		Start(target, args, () => from = local ? tr.localEulerAngles : tr.eulerAngles, p => {
			Vector3 v = p >= 1f ? to : new Vector3(Tween.LerpAngle(from.x, to.x, p), Tween.LerpAngle(from.y, to.y, p), Tween.LerpAngle(from.z, to.z, p));
			if (local) tr.localEulerAngles = v; else tr.eulerAngles = v;
		});
	}

	// Cancels every iTween running on the object, where it stands now.
	public static void Stop(GameObject target) {
		Tween.Cancel(t => t.byITween && t.target == target);
	}

	static void Start(GameObject target, Hashtable args, Action begin, Action<float> apply) {
		var t = new Tween(target, target, true);
		t.time = args.ContainsKey("time") ? Convert.ToSingle(args["time"]) : 1f;
		t.begin = begin;
		t.apply = apply;
		object ease = args["easetype"];
		if (ease is EaseType) t.ease = (EaseType)ease == EaseType.easeInCirc ? (Func<float, float>)Tween.InCirc : Tween.OutCirc;
		else t.ease = p => p >= 1f ? 1f : 1f - (float)Math.Pow(2, -10 * p);
	}
}

public class iTweenEvent : MonoBehaviour { }
