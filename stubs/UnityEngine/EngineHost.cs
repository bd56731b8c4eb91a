// Stand-in for the Unity player's frame loop: message delivery (Awake, OnEnable, Start, Update, LateUpdate,
// FixedUpdate, OnGUI, OnDisable, OnDestroy, application messages), coroutines, Invoke, animation events, Time,
// deferred Destroy and scene loading. EngineHost is the small host API that the start example and the tests use to build scenes and
// step frames. Not Unity's code; written from the callers in src/.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class Time {
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static float unscaledTime { get; internal set; }
		public static float unscaledDeltaTime { get; internal set; }
		/// <summary>
		/// Gives the simulated time built from stepped frames, not wall-clock time as Unity's does,
		/// so it does not move between frames.
		/// </summary>
		public static float realtimeSinceStartup { get { return unscaledTime; } }
		public static float timeSinceLevelLoad { get { return time - EngineHost.levelLoadTime; } }
		public static float fixedDeltaTime = 0.02f;
		public static float timeScale = 1f;
		public static int frameCount { get; internal set; }
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction {
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}
	/// <summary>
	/// Only isDone exists here, while Unity's AsyncOperation also has progress, priority,
	/// allowSceneActivation and a completed event.
	/// </summary>
	public class AsyncOperation : YieldInstruction {
		public bool isDone { get; internal set; }
	}
	public class ResourceRequest : AsyncOperation {
		internal Object loaded;
		public Object asset { get { return loaded; } }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal IEnumerator root;
		internal object waitingOn;
		internal float resumeAt;
		internal bool done;
	}

	public static class EngineHost {
		public const string DontDestroyScene = "DontDestroyOnLoad";
		public static float frameDelta = 1f / 30f;
		/// <summary>Raised at the start of every frame, before any message (input and GUI reset hook).</summary>
		public static event Action BeforeFrame;
		public static event Action AfterFrame;
		/// <summary>Exceptions thrown by game scripts during messages, coroutines and invokes (logged, as Unity does).</summary>
		public static readonly List<Exception> errors = new List<Exception>();
		internal static bool creatingAsset;
		internal static float levelLoadTime;
		internal static string ActiveSceneName = "";
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Behaviour> behaviours = new List<Behaviour>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
		static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		static int deferDepth;
		static readonly List<Component> deferred = new List<Component>();
		static readonly Dictionary<string, MethodInfo> methodCache = new Dictionary<string, MethodInfo>();

		class InvokeEntry { public MonoBehaviour target; public string method; public float at, repeat; }

		/// <summary>Destroys every object and clears scenes, time, coroutines and invokes.</summary>
		public static void Reset() {
			DestroyRoots();
			objects.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); deferred.Clear();
			deferDepth = 0; errors.Clear();
			Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0f; Time.timeScale = 1f; Time.frameCount = 0;
			levelLoadTime = 0f;
			SceneManagement.SceneManager.ResetAll();
			Resources.ClearCache();
			GUI.ResetAll();
			Input.Clear();
			Application.openedUrls.Clear();
			Application.quitRequested = false;
			ActiveSceneName = "";
		}

		/// <summary>Registers a scene: the build action creates its objects when the scene loads.</summary>
		public static void RegisterScene(string name, int buildIndex, Action build) { SceneManagement.SceneManager.Register(name, buildIndex, build); }

		/// <summary>Runs the action as a scene load does: Awake and OnEnable of the objects it creates come after it.</summary>
		public static void Build(Action action) {
			deferDepth++;
			try { action(); } finally { deferDepth--; }
			if (deferDepth == 0) FlushDeferred();
		}

		public static void Step(int frames = 1) { for (int i = 0; i < frames; i++) Frame(); }
		public static void Run(float seconds) { float end = Time.unscaledTime + seconds; while (Time.unscaledTime < end - 1e-5f) Frame(); }
		public static bool RunUntil(Func<bool> condition, int maxFrames = 6000) {
			for (int i = 0; i < maxFrames; i++) { if (condition()) return true; Frame(); }
			return condition();
		}

		/// <summary>Sends an application message (OnApplicationPause, OnApplicationFocus, OnApplicationQuit) to every script.</summary>
		public static void SendApplicationMessage(string message, object arg) {
			foreach (Behaviour b in behaviours.ToArray()) if (b.go.activeInHierarchy && !b.destroyed) CallWith(b, message, arg);
		}

		/// <summary>Quits as the player does: OnApplicationQuit to every script, then every object is disabled and destroyed.</summary>
		public static void Quit() {
			SendApplicationMessage("OnApplicationQuit", null);
			DestroyRoots();
		}
		static void DestroyRoots() { foreach (GameObject go in objects.ToArray()) if (go.transform.parent == null) DestroyNow(go); }

		internal static IEnumerable<GameObject> SceneObjects() { return objects.Where(o => !o.destroyed && !o.isAsset); }
		internal static void Register(GameObject go) { objects.Add(go); }

		static void Frame() {
			// Web requests finish in real time: give them some while any is pending, as frames would.
			if (WWW.pendingRequests > 0) System.Threading.Thread.Sleep(5);
			Time.frameCount++;
			Time.unscaledDeltaTime = frameDelta;
			Time.unscaledTime += frameDelta;
			Time.deltaTime = frameDelta * Time.timeScale;
			Time.time += Time.deltaTime;
			Input.NewFrame();
			GUI.BeginFrame();
			if (BeforeFrame != null) BeforeFrame();
			SceneManagement.SceneManager.ProcessPending();
			foreach (Behaviour b in Live()) if (!b.started && b.awoken) { b.started = true; if (b is MonoBehaviour) Call(b, "Start"); }
			// FixedUpdate runs exactly once per frame here, whatever fixedDeltaTime and frameDelta
			// are, while Unity runs it zero or more times per frame to keep a fixed step. For
			// example, with 1/30 s frames and the default 0.02 s step, Unity averages about 1.67
			// FixedUpdate calls per frame.
			foreach (Behaviour b in Live()) if (b.started) Call(b, "FixedUpdate");
			foreach (Behaviour b in Live()) if (b.started) Call(b, "Update");
			StepCoroutines(false);
			StepInvokes();
			foreach (Behaviour b in Live()) if (b.started && b is Animation) ((Animation)b).SendEvents();
			foreach (Behaviour b in Live()) if (b.started) Call(b, "LateUpdate");
			// OnGUI is called once per frame here, while Unity calls it once per GUI event,
			// usually several times a frame, such as for layout and repaint and for each input
			// event.
			foreach (Behaviour b in Live()) if (b.started) Call(b, "OnGUI");
			StepCoroutines(true);
			ProcessDestroys();
			if (AfterFrame != null) AfterFrame();
		}

		static IEnumerable<Behaviour> Live() {
			foreach (Behaviour b in behaviours.ToArray())
				if (!b.destroyed && b.enabled && b.go != null && b.go.activeInHierarchy && !b.go.isAsset) yield return b;
		}

		// ---- messages ----
		static MethodInfo Find(Type type, string name, int argCount) {
			string key = type.FullName + "." + name + "/" + argCount;
			MethodInfo m;
			if (methodCache.TryGetValue(key, out m)) return m;
			for (Type t = type; t != null && m == null; t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
			methodCache[key] = m;
			return m;
		}
		public static bool Call(object target, string message) { return CallWith(target, message, null, false); }
		internal static bool CallWith(object target, string message, object arg) { return CallWith(target, message, arg, true); }
		static bool CallWith(object target, string message, object arg, bool allowArg) {
			MethodInfo m = Find(target.GetType(), message, 0);
			object[] args = new object[0];
			if (allowArg && arg != null) {
				MethodInfo m1 = Find(target.GetType(), message, 1);
				if (m1 != null) { m = m1; args = new[] { arg }; }
			}
			if (m == null && allowArg) {
				MethodInfo m1 = Find(target.GetType(), message, 1);
				if (m1 != null) { m = m1; args = new object[] { null }; }
			}
			if (m == null) return false;
			try {
				object result = m.Invoke(target, args);
				// Any message method that returns an IEnumerator is started as a coroutine here,
				// Update included, which Unity refuses to run as a coroutine.
				if (result is IEnumerator && target is MonoBehaviour) StartCoroutine((MonoBehaviour)target, (IEnumerator)result);
			} catch (TargetInvocationException e) { Report(e.InnerException); }
			return true;
		}
		static void Report(Exception e) {
			errors.Add(e);
			Debug.LogException(e);
		}

		// ---- creation, activation and destruction ----
		internal static void ComponentAdded(Component c) {
			Behaviour b = c as Behaviour;
			if (b == null) return;
			behaviours.Add(b);
			if (deferDepth > 0) { deferred.Add(c); return; }
			if (c.go.activeInHierarchy) Awaken(b);
		}
		static void FlushDeferred() {
			Component[] list = deferred.ToArray();
			deferred.Clear();
			// As in a scene load: each script gets Awake and then OnEnable before the next script's Awake.
			foreach (Component c in list) {
				Behaviour b = c as Behaviour;
				if (b != null && !b.destroyed && b.go.activeInHierarchy) Awaken(b);
			}
		}
		static void Awaken(Behaviour b) {
			if (!b.awoken) { b.awoken = true; Call(b, "Awake"); }
			if (!b.destroyed && b.enabled && b.go.activeInHierarchy && !b.enableCalled) CallEnable(b);
		}
		internal static void CallEnable(Behaviour b) { b.enableCalled = true; Call(b, "OnEnable"); }
		internal static void CallDisable(Behaviour b) {
			if (!b.enableCalled) return;
			b.enableCalled = false;
			Call(b, "OnDisable");
		}
		internal static void HierarchyActivationChanged(GameObject go, bool active) {
			if (go.isAsset) return;
			List<Behaviour> list = new List<Behaviour>();
			Collect(go, list);
			if (active) {
				if (deferDepth > 0) { deferred.AddRange(list.Cast<Component>()); return; }
				foreach (Behaviour b in list) if (!b.destroyed && b.go.activeInHierarchy) Awaken(b);
			} else {
				foreach (Behaviour b in list) {
					if (b.enabled) CallDisable(b);
					StopAllCoroutines(b as MonoBehaviour);
				}
			}
		}
		static void Collect(GameObject go, List<Behaviour> list) {
			foreach (Component c in go.components) if (c is Behaviour && !c.destroyed) list.Add((Behaviour)c);
			foreach (Transform t in go.transform.children.ToArray()) if (t.gameObject.activeSelf) Collect(t.gameObject, list);
		}

		internal static void QueueDestroy(Object obj, float delay) { destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay)); }
		static void ProcessDestroys() {
			foreach (var entry in destroyQueue.ToArray()) {
				if (entry.Value > Time.time + 1e-5f) continue;
				destroyQueue.Remove(entry);
				if (entry.Key) DestroyNow(entry.Key);
			}
		}
		internal static void DestroyNow(Object obj) {
			GameObject go = obj as GameObject;
			if (go != null) {
				foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
				bool active = go.activeInHierarchy;
				foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
				go.destroyed = true;
				if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
				objects.Remove(go);
				return;
			}
			Component comp = obj as Component;
			if (comp != null) {
				if (comp is Transform) { DestroyNow(comp.gameObject); return; }
				DestroyComponent(comp, comp.go.activeInHierarchy);
				comp.go.components.Remove(comp);
				return;
			}
			obj.destroyed = true;
		}
		static void DestroyComponent(Component c, bool active) {
			Behaviour b = c as Behaviour;
			if (b != null) {
				if (active && b.enabled) CallDisable(b);
				StopAllCoroutines(b as MonoBehaviour);
				CancelInvoke(b as MonoBehaviour, null);
				if (b.awoken) Call(b, "OnDestroy");
				behaviours.Remove(b);
			}
			c.destroyed = true;
		}

		/// <summary>Unloads a scene's objects (all roots not kept by DontDestroyOnLoad).</summary>
		internal static void UnloadSceneObjects() {
			foreach (GameObject go in objects.ToArray())
				if (!go.destroyed && go.transform.parent == null && go.sceneName != DontDestroyScene) DestroyNow(go);
			foreach (var entry in destroyQueue.ToArray()) if (!entry.Key) destroyQueue.Remove(entry);
		}

		// ---- coroutines ----
		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) return null;
			Coroutine co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}
		internal static void StopCoroutine(Coroutine co) { if (co != null) { co.done = true; coroutines.Remove(co); } }
		internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine) {
			foreach (Coroutine co in coroutines.ToArray()) if (co.owner == owner && co.root == routine) StopCoroutine(co);
		}
		internal static void StopAllCoroutines(MonoBehaviour owner) {
			if (owner == null) return;
			foreach (Coroutine co in coroutines.ToArray()) if (ReferenceEquals(co.owner, owner)) StopCoroutine(co);
		}
		static bool Ready(Coroutine co, bool endOfFrame) {
			object w = co.waitingOn;
			if (w is WaitForEndOfFrame) return endOfFrame;
			if (endOfFrame) return false;
			if (w == null) return true;
			if (w is WaitForSeconds) return Time.time >= co.resumeAt - 1e-5f;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			if (w is CustomYieldInstruction) return !((CustomYieldInstruction)w).keepWaiting;
			return true;
		}
		static void StepCoroutines(bool endOfFrame) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done) continue;
				if (!co.owner || !co.owner.gameObject.activeInHierarchy) { if (!co.owner) StopCoroutine(co); continue; }
				if (Ready(co, endOfFrame)) Advance(co);
			}
		}
		static void Advance(Coroutine co) {
			while (co.stack.Count > 0) {
				IEnumerator top = co.stack.Peek();
				bool more;
				try { more = top.MoveNext(); } catch (Exception e) { Report(e); co.stack.Clear(); break; }
				if (co.done) return;
				if (!more) { co.stack.Pop(); co.waitingOn = null; if (co.stack.Count == 0) break; continue; }
				object y = top.Current;
				if (y is IEnumerator && !(y is CustomYieldInstruction)) { co.stack.Push((IEnumerator)y); continue; }
				co.waitingOn = y;
				if (y is WaitForSeconds) co.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
				return;
			}
			co.done = true;
			coroutines.Remove(co);
		}

		// ---- invoke ----
		internal static void AddInvoke(MonoBehaviour target, string method, float delay, float repeat) {
			invokes.Add(new InvokeEntry { target = target, method = method, at = Time.time + delay, repeat = repeat });
		}
		internal static void CancelInvoke(MonoBehaviour target, string method) {
			if (target == null) return;
			invokes.RemoveAll(i => ReferenceEquals(i.target, target) && (method == null || i.method == method));
		}
		static void StepInvokes() {
			foreach (InvokeEntry e in invokes.ToArray()) {
				if (e.at > Time.time + 1e-5f || !invokes.Contains(e)) continue;
				if (!e.target) { invokes.Remove(e); continue; }
				if (e.repeat > 0f) e.at += e.repeat; else invokes.Remove(e);
				if (e.target.isActiveAndEnabled || e.repeat <= 0f) Call(e.target, e.method);
			}
		}

		// ---- Instantiate ----
		internal static Object Clone(Object original, Vector3? position, Quaternion? rotation, Transform parent) {
			if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = original as GameObject ?? (original is Component ? ((Component)original).gameObject : null);
			if (srcGo == null) {
				Object copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, null);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			Dictionary<Object, Object> map = new Dictionary<Object, Object>();
			deferDepth++;
			GameObject clone;
			try {
				clone = CloneTree(srcGo, map);
				clone.name = srcGo.name + "(Clone)";
				foreach (var pair in map.ToArray()) if (pair.Key is Component) CopyFields(pair.Key, pair.Value, map);
				if (parent != null) clone.transform.SetParent(parent, false);
				if (position.HasValue) clone.transform.position = position.Value;
				if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			} finally { deferDepth--; }
			if (deferDepth == 0) FlushDeferred();
			return original is GameObject ? (Object)clone : map[original];
		}
		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map) {
			bool rect = src.transform is RectTransform;
			GameObject go = new GameObject(src.name, rect ? new[] { typeof(RectTransform) } : new Type[0], false);
			go.tag = src.tag; go.layer = src.layer;
			if (!src.activeSelf) go.SetActive(false);
			map[src] = go;
			map[src.transform] = go.transform;
			go.transform.localPosition = src.transform.localPosition;
			go.transform.localRotation = src.transform.localRotation;
			go.transform.localScale = src.transform.localScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component nc = (Component)Activator.CreateInstance(c.GetType(), true);
				nc.go = go;
				go.components.Add(nc);
				map[c] = nc;
				if (nc is Behaviour) ((Behaviour)nc).enabled = ((Behaviour)c).enabled;
			}
			foreach (Transform child in src.transform.children) {
				GameObject cc = CloneTree(child.gameObject, map);
				cc.transform.SetParent(go.transform, false);
			}
			foreach (Component nc in go.components) if (!(nc is Transform)) ComponentAdded(nc);
			return go;
		}
		static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(ScriptableObject) };
		/// <summary>Copies the fields Unity would serialize (all fields of engine types), remapping references inside the copied tree.</summary>
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map) {
			for (Type t = from.GetType(); t != null && !engineBases.Contains(t); t = t.BaseType) {
				bool engineType = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (f.IsInitOnly) continue;
					if (!engineType && !Serialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), map, 0));
				}
			}
		}
		internal static bool Serialized(FieldInfo f) {
			if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsStatic) return false;
			return f.IsPublic || f.IsDefined(typeof(SerializeField), false);
		}
		static object CopyValue(object v, Dictionary<Object, Object> map, int depth) {
			if (v == null || depth > 8) return v;
			Object uo = v as Object;
			if (uo != null) { Object mapped; return map != null && map.TryGetValue(uo, out mapped) ? mapped : v; }
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || t.IsValueType || v is Delegate) return v;
			if (t.IsArray) {
				Array a = (Array)v, n = Array.CreateInstance(t.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++) n.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
				return n;
			}
			if (v is IList && t.IsGenericType) {
				IList n = (IList)Activator.CreateInstance(t);
				foreach (object o in (IList)v) n.Add(CopyValue(o, map, depth + 1));
				return n;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false)) {
				object n = Activator.CreateInstance(t, true);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (Serialized(f)) f.SetValue(n, CopyValue(f.GetValue(v), map, depth + 1));
				return n;
			}
			// Other reference types are shared rather than copied. For example, a public
			// Dictionary field passes Serialized, so the original and the clone end up holding the
			// same Dictionary instance. Unity does not serialize such types, so in Unity the clone
			// keeps the value its own constructor or field initializer made.
			return v;
		}
	}
}
