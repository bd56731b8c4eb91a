// Stand-in for the Unity engine's rendering, text, audio, animation, particle and UI-container components
// (Camera, Renderer family, MeshFilter, TextMesh, GUIText, AudioSource/Listener, Animation, ParticleSystem, Cloth,
// Canvas, CanvasGroup), written from the callers in src/. Nothing is drawn or heard; each component keeps the state
// its callers read back, and timed state (animation, audio, particles) follows Time.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine {
	/// <summary>A perspective (or orthographic) camera looking along its transform's forward; viewport (0,0)-(1,1)
	/// maps to screen pixels (0,0)-(Screen.width, Screen.height) with the origin at the bottom left.</summary>
	public sealed class Camera : Behaviour {
		public float fieldOfView = 60f, nearClipPlane = 0.3f, farClipPlane = 1000f, orthographicSize = 5f;
		public bool orthographic;
		public Color backgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);

		public static Camera main {
			get {
				Camera first = null;
				foreach (Object o in FindObjectsOfType(typeof(Camera))) {
					Camera c = (Camera)o;
					if (!c.isActiveAndEnabled) continue;
					if (c.gameObject.tag == "MainCamera") return c;
					if (first == null) first = c;
				}
				return first;
			}
		}
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
		float TanHalf { get { return (float)Math.Tan(fieldOfView * Mathf.Deg2Rad * 0.5f); } }

		public Vector3 WorldToViewportPoint(Vector3 p) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			if (orthographic) return new Vector3(l.x / (2f * orthographicSize * aspect) + 0.5f, l.y / (2f * orthographicSize) + 0.5f, l.z);
			float h = l.z * TanHalf;
			if (Math.Abs(h) < 1e-9f) h = 1e-9f;
			return new Vector3(l.x / (h * aspect) * 0.5f + 0.5f, l.y / h * 0.5f + 0.5f, l.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v) {
			float hy = orthographic ? orthographicSize : v.z * TanHalf;
			Vector3 l = new Vector3((v.x - 0.5f) * 2f * hy * aspect, (v.y - 0.5f) * 2f * hy, v.z);
			return transform.position + transform.rotation * l;
		}
		public Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Ray ScreenPointToRay(Vector3 s) {
			Vector3 v = ScreenToViewportPoint(s);
			Vector3 o = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(o, orthographic ? transform.forward : o - transform.position);
		}
	}

	public class Renderer : Component {
		bool _enabled = true;
		Material instance;
		int instanceFor;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public Material sharedMaterial { get; set; }
		/// <summary>The renderer's own copy of sharedMaterial, made on first use (as in Unity).</summary>
		public Material material {
			get {
				if (instance == null || instanceFor != instanceId || sharedMaterial != instance) {
					instance = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
					instance.name = (sharedMaterial != null ? sharedMaterial.name : "Default-Material") + " (Instance)";
					instanceFor = instanceId;
					sharedMaterial = instance;
				}
				return instance;
			}
			set { sharedMaterial = value; instance = null; }
		}
		/// <summary>World box of a unit mesh at the transform (position, lossy scale).</summary>
		public Bounds bounds { get { return Physics.WorldBox(transform, Vector3.zero, Vector3.one); } }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public sealed class SpriteRenderer : Renderer {
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}

	public sealed class MeshFilter : Component {
		Mesh instance;
		int instanceFor;
		public Mesh sharedMesh { get; set; }
		public Mesh mesh {
			get {
				if (instance == null || instanceFor != instanceId || sharedMesh != instance) {
					instance = new Mesh { name = (sharedMesh != null ? sharedMesh.name : "") + " Instance" };
					instanceFor = instanceId;
					sharedMesh = instance;
				}
				return instance;
			}
			set { sharedMesh = value; instance = null; }
		}
	}

	public sealed class TextMesh : Component {
		public string text { get; set; } = "";
		public Color color { get; set; } = Color.white;
	}

	public class GUIElement : Behaviour { }
	public sealed class GUIText : GUIElement {
		public string text { get; set; } = "";
	}

	public sealed class AudioListener : Behaviour {
		public static bool pause { get; set; }
		public static float volume { get; set; } = 1f;
	}

	/// <summary>Plays for clip.length seconds of unscaled time (forever when looping); AudioListener.pause holds it
	/// unless ignoreListenerPause.</summary>
	public sealed class AudioSource : Behaviour {
		AudioClip _clip;
		bool playing;
		float played, lastClock;
		public bool loop, ignoreListenerPause, playOnAwake = true;
		public AudioClip clip { get { return _clip; } set { _clip = value; } }
		void Advance() {
			float now = Time.unscaledTime;
			if (playing && (!AudioListener.pause || ignoreListenerPause)) played += now - lastClock;
			lastClock = now;
			if (playing && !loop && (_clip == null || played >= _clip.length)) playing = false;
		}
		public bool isPlaying { get { Advance(); return playing; } }
		public void Play() { Advance(); playing = _clip != null; played = 0f; }
		public void Stop() { Advance(); playing = false; played = 0f; }
		void Awake() { if (playOnAwake) Play(); }
	}

	public class TrackedReference { }

	/// <summary>One clip's playback inside an Animation; time runs with Time.time while the state is playing.</summary>
	public sealed class AnimationState : TrackedReference {
		internal Animation owner;
		internal bool playing;
		float baseTime, anchor, _speed = 1f;
		internal AnimationState(Animation owner, AnimationClip clip, string name) { this.owner = owner; this.clip = clip; this.name = name; }
		public AnimationClip clip { get; private set; }
		public string name { get; private set; }
		public float length { get { return clip != null ? clip.length : 0f; } }
		public bool loops { get { return clip != null && (clip.wrapMode == WrapMode.Loop || clip.wrapMode == WrapMode.PingPong); } }
		internal float RawTime { get { return playing ? baseTime + (Time.time - anchor) * _speed : baseTime; } }
		internal void Rebase(float t, float at) { baseTime = t; anchor = at; }
		/// <summary>Starts or moves the state: events before t are skipped, one at t is still sent.</summary>
		internal void Jump(float t, float at) { Rebase(t, at); firedTo = t; fireAtStart = true; }
		internal float firedTo;	// the clip time up to which its events were sent
		internal bool fireAtStart;	// an event exactly at firedTo is still due (the state was just started or moved)
		/// <summary>Clock time at which a non-looping state reaches its end, or +inf.</summary>
		internal float EndsAt { get { return loops || _speed <= 0f ? float.PositiveInfinity : anchor + (length - baseTime) / _speed; } }
		public float time {
			get { owner.Sync(); return RawTime; }
			set { owner.Sync(); Jump(value, Time.time); }
		}
		public float speed {
			get { return _speed; }
			set { owner.Sync(); Rebase(RawTime, Time.time); _speed = value; }
		}
	}

	/// <summary>Legacy animation player. States come from `clips` (named by clip name) plus AddClip; playback is
	/// evaluated lazily against Time.time, so isPlaying and state times follow the frame clock. Fades are instant.</summary>
	public sealed class Animation : Behaviour, IEnumerable {
		public AnimationClip clip;
		public AnimationClip[] clips = new AnimationClip[0];
		public bool playAutomatically = true;
		readonly List<AnimationState> states = new List<AnimationState>();
		readonly List<AnimationState> queue = new List<AnimationState>();
		List<KeyValuePair<string, AnimationClip>> added = new List<KeyValuePair<string, AnimationClip>>();	// copied by Instantiate
		int builtFor, autoPlayedFor;	// instance ids, so that a copy made by Instantiate rebuilds its own states

		List<AnimationState> States {
			get {
				if (builtFor != instanceId) {
					builtFor = instanceId;
					if (clip != null) Find(clip.name, clip);
					foreach (AnimationClip c in clips) if (c != null) Find(c.name, c);
					foreach (var a in added) { states.RemoveAll(s => s.name == a.Key && !s.playing); Find(a.Key, a.Value); }
				}
				return states;
			}
		}
		AnimationState Find(string name, AnimationClip addIfMissing) {
			foreach (AnimationState s in states) if (s.name == name) return s;
			if (addIfMissing == null) return null;
			AnimationState n = new AnimationState(this, addIfMissing, name);
			states.Add(n);
			return n;
		}
		/// <summary>Ends finished non-looping states and starts queued ones at the moment the previous ones ended.</summary>
		internal void Sync() {
			List<AnimationState> all = States;
			if (autoPlayedFor != instanceId) {
				autoPlayedFor = instanceId;
				if (playAutomatically && clip != null && isActiveAndEnabled) Start(Find(clip.name, clip), Time.time);
			}
			while (true) {
				float end = float.NegativeInfinity;
				bool any = false;
				foreach (AnimationState s in all) {
					if (!s.playing) continue;
					float e = s.EndsAt;
					if (e <= Time.time) { ended.Add(new Due { state = s, from = s.firedTo, atStart = s.fireAtStart, to = s.length }); s.playing = false; s.Rebase(0f, Time.time); end = Math.Max(end, e); } else any = true;
				}
				if (any || queue.Count == 0 || float.IsNegativeInfinity(end)) break;
				AnimationState next = queue[0];
				queue.RemoveAt(0);
				Start(next, end);
			}
			if (!all.Exists(s => s.playing) && queue.Count > 0) {
				AnimationState next = queue[0];
				queue.RemoveAt(0);
				Start(next, Time.time);
			}
		}
		void Start(AnimationState s, float at) {
			foreach (AnimationState o in States) if (o != s && o.playing) { o.playing = false; o.Rebase(0f, at); }
			if (!s.playing) s.Jump(0f, at);
			s.playing = true;
		}
		AnimationState Get(string name) {
			Sync();
			AnimationState s = Find(name, null);
			if (s == null) Debug.LogWarning("The animation state " + name + " could not be played because it couldn't be found!");
			return s;
		}

		public AnimationState this[string name] { get { Sync(); return Find(name, null); } }
		public bool isPlaying { get { Sync(); return states.Exists(s => s.playing); } }
		public IEnumerator GetEnumerator() { Sync(); return states.ToArray().GetEnumerator(); }
		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) {
			AnimationState s = Get(name);
			if (s == null) return false;
			queue.Clear();
			Start(s, Time.time);
			return true;
		}
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public AnimationState CrossFadeQueued(string name) {
			AnimationState s = Get(name);
			if (s == null) return null;
			if (states.Exists(x => x.playing)) queue.Add(s); else Start(s, Time.time);
			return s;
		}
		public void Stop() {
			Sync();
			queue.Clear();
			foreach (AnimationState s in states) { s.playing = false; s.Rebase(0f, Time.time); }
		}
		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null) throw new NullReferenceException("AddClip: clip is null");
			Sync();
			states.RemoveAll(s => s.name == newName && !s.playing);
			Find(newName, clip);
			added.Add(new KeyValuePair<string, AnimationClip>(newName, clip));
		}

		/// <summary>The animation update of a frame (after Update, before LateUpdate): sends the events of each
		/// playing clip whose time was crossed since the last update (every loop of a looping clip), also those of
		/// a clip that reached its end; a state stopped or moved by a script skips the events it jumped over.</summary>
		internal void SendEvents() {
			Sync();
			List<Due> due = new List<Due>(ended);
			ended.Clear();
			foreach (AnimationState s in states) if (s.playing) due.Add(new Due { state = s, from = s.firedTo, atStart = s.fireAtStart, to = s.RawTime });
			foreach (Due d in due) {
				if (d.state.playing) { d.state.firedTo = d.to; d.state.fireAtStart = false; }
				AnimationEvent[] events = d.state.clip != null && d.state.clip.events != null ? (AnimationEvent[])d.state.clip.events.Clone() : new AnimationEvent[0];
				Array.Sort(events, (a, b) => a.time.CompareTo(b.time));
				float length = d.state.length;
				int first = 0, last = 0;
				if (d.state.loops && length > 0f) { first = (int)Math.Floor(d.from / length); last = Math.Min((int)Math.Floor(d.to / length), first + 100); }
				for (int k = first; k <= last; k++)
					foreach (AnimationEvent e in events) {
						float t = e.time + k * length;
						if ((t > d.from || (d.atStart && t == d.from)) && t <= d.to && this && gameObject.activeInHierarchy)
							gameObject.SendMessage(e.functionName, SendMessageOptions.DontRequireReceiver);
					}
			}
		}
		class Due { public AnimationState state; public float from, to; public bool atStart; }
		readonly List<Due> ended = new List<Due>();	// states that reached their end since the last animation update
	}

	/// <summary>Nothing is emitted: the system only keeps whether it plays and the values set on its modules.</summary>
	public sealed class ParticleSystem : Component {
		public struct MinMaxCurve {
			public float constant;
			public MinMaxCurve(float constant) { this.constant = constant; }
			public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
		}
		public struct EmissionModule {
			readonly ParticleSystem ps;
			internal EmissionModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve rateOverTime { get { return ps.rate; } set { ps.rate = value; } }
		}
		public struct MainModule {
			readonly ParticleSystem ps;
			internal MainModule(ParticleSystem ps) { this.ps = ps; }
			public MinMaxCurve startLifetime { get { return ps.lifetime; } set { ps.lifetime = value; } }
		}
		public MinMaxCurve rate = new MinMaxCurve(10f), lifetime = new MinMaxCurve(5f);
		bool playing;

		public EmissionModule emission { get { return new EmissionModule(this); } }
		public MainModule main { get { return new MainModule(this); } }
		public bool isPlaying { get { return playing; } }
		public void Emit(int count) { }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }
	}

	public sealed class Cloth : Component {
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
	}
	public sealed class Canvas : Behaviour { }
	public sealed class CanvasGroup : Behaviour {
		public float alpha { get; set; } = 1f;
	}
}
