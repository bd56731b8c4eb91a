// Stand-in for the Unity engine's physics parts (Collider, BoxCollider, CharacterController, Rigidbody, Collision,
// ControllerColliderHit, Physics) plus Gizmos and ScreenCapture, written from the callers in src/.
// There is no simulation: colliders are world-axis boxes used for ray casts and for the character controller's ground
// contact and triggers; rigidbodies only keep the velocities their forces give them.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine {
	public class Collider : Component {
		bool _enabled = true;
		public bool enabled { get { return _enabled; } set { _enabled = value; } }
		public bool isTrigger { get; set; }
		/// <summary>The Rigidbody on this object or the nearest parent, or null.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
		internal bool Live { get { return _enabled && !destroyed && gameObject != null && gameObject.activeInHierarchy; } }
		/// <summary>Hits the collider's box from outside, within maxDistance (rays starting inside miss, as in Unity).</summary>
		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			float d;
			if (!Live || b.Contains(ray.origin) || !b.IntersectRay(ray, out d) || d > maxDistance) return false;
			hitInfo = new RaycastHit { point = ray.GetPoint(d), distance = d, collider = this };
			return true;
		}
	}

	public class BoxCollider : Collider {
		public Vector3 center = Vector3.zero, size = Vector3.one;
		public override Bounds bounds { get { return Physics.WorldBox(transform, center, size); } }
	}

	/// <summary>Moves its transform; lands on the highest collider top below its feet (isGrounded) and reports the
	/// colliders it touches with OnControllerColliderHit, and triggers it enters or leaves. Horizontal motion is not blocked.</summary>
	public class CharacterController : Collider {
		public float height = 2f, radius = 0.5f, skinWidth = 0.08f, stepOffset = 0.3f;
		public Vector3 center = Vector3.zero;
		float fallSpeed;
		public Vector3 velocity { get; private set; }
		public bool isGrounded { get; private set; }
		public CollisionFlags collisionFlags { get; private set; }
		public override Bounds bounds {
			get { return Physics.WorldBox(transform, center, new Vector3(radius * 2f, Math.Max(height, radius * 2f), radius * 2f)); }
		}

		public CollisionFlags Move(Vector3 motion) {
			Vector3 start = transform.position;
			List<Collider> touched = new List<Collider>();
			Bounds b = bounds;
			float feet = b.min.y;
			Collider ground = null;
			if (motion.y <= 0f) {
				float top = float.NegativeInfinity;
				Vector3 c = b.center + new Vector3(motion.x, 0f, motion.z);
				foreach (Collider o in Physics.Solid()) {
					if (o.transform.IsChildOf(transform)) continue;
					Bounds ob = o.bounds;
					float t = ob.max.y;
					if (c.x < ob.min.x || c.x > ob.max.x || c.z < ob.min.z || c.z > ob.max.z || t > feet + stepOffset || t <= top) continue;
					top = t; ground = o;
				}
				if (ground != null && feet + motion.y <= top + skinWidth) motion.y = top - feet;
				else ground = null;
			}
			transform.position = start + motion;
			CollisionFlags flags = ground != null ? CollisionFlags.Below : CollisionFlags.None;
			if (ground != null) touched.Add(ground);
			Bounds nb = bounds;
			nb.extents += new Vector3(skinWidth, -skinWidth, skinWidth);
			foreach (Collider o in Physics.Solid()) {
				if (o == ground || o.transform.IsChildOf(transform) || !Physics.Overlap(nb, o.bounds)) continue;
				touched.Add(o);
				flags |= CollisionFlags.Sides;
			}
			isGrounded = ground != null;
			collisionFlags = flags;
			velocity = Time.deltaTime > 0f ? (transform.position - start) / Time.deltaTime : Vector3.zero;
			foreach (Collider o in touched)
				gameObject.SendMessage("OnControllerColliderHit", new ControllerColliderHit { controller = this, collider = o, point = transform.position, moveDirection = motion.normalized, moveLength = motion.magnitude }, SendMessageOptions.DontRequireReceiver);
			// Triggers met on the way (the swept box, so a fast fall does not skip a thin one) or left: OnTriggerEnter/Exit on both sides.
			Vector3 d = transform.position - start;
			Bounds swept = new Bounds(b.center + d * 0.5f, b.size + new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z)));
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider t = (Collider)o;
				if (!t.Live || !t.isTrigger || t.transform.IsChildOf(transform)) continue;
				bool was = Physics.Overlap(b, t.bounds);
				string message = !was && Physics.Overlap(swept, t.bounds) ? "OnTriggerEnter" : was && !Physics.Overlap(bounds, t.bounds) ? "OnTriggerExit" : null;
				if (message == null) continue;
				t.SendMessage(message, this, SendMessageOptions.DontRequireReceiver);
				SendMessage(message, t, SendMessageOptions.DontRequireReceiver);
			}
			return flags;
		}
		/// <summary>Moves at `speed` (per second) sideways, ignoring its y, with gravity; returns isGrounded.</summary>
		public bool SimpleMove(Vector3 speed) {
			fallSpeed = (isGrounded ? 0f : fallSpeed) + Physics.gravity.y * Time.deltaTime;
			Move(new Vector3(speed.x, fallSpeed, speed.z) * Time.deltaTime);
			return isGrounded;
		}
	}

	/// <summary>Holds velocities; forces change them per ForceMode (Force and Acceleration over one fixed step).
	/// Torque treats the inertia as the mass.</summary>
	public class Rigidbody : Component {
		public Vector3 velocity, angularVelocity;
		public bool isKinematic, useGravity = true;
		public float drag, angularDrag = 0.05f, mass = 1f, maxAngularVelocity = 7f, maxDepenetrationVelocity = 1e10f;
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		Vector3 Change(Vector3 f, ForceMode mode) {
			switch (mode) {
				case ForceMode.Force: return f / mass * Time.fixedDeltaTime;
				case ForceMode.Acceleration: return f * Time.fixedDeltaTime;
				case ForceMode.Impulse: return f / mass;
				default: return f;
			}
		}
		public void AddForce(Vector3 force, ForceMode mode) { if (!isKinematic) velocity += Change(force, mode); }
		public void AddRelativeForce(Vector3 force) { AddRelativeForce(force, ForceMode.Force); }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }
		public void AddTorque(Vector3 torque) { AddTorque(torque, ForceMode.Force); }
		public void AddTorque(Vector3 torque, ForceMode mode) {
			if (isKinematic) return;
			angularVelocity += Change(torque, mode);
			if (angularVelocity.magnitude > maxAngularVelocity) angularVelocity = angularVelocity.normalized * maxAngularVelocity;
		}
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { AddTorque(transform.rotation * torque, mode); }
		public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
	}

	/// <summary>Argument of OnCollisionEnter/Stay/Exit; whoever simulates a contact fills it.</summary>
	public class Collision {
		public Collider collider { get; set; }
		public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
	}
	public class ControllerColliderHit {
		public CharacterController controller { get; set; }
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Vector3 moveDirection { get; set; }
		public float moveLength { get; set; }
	}

	public static class Physics {
		public const int DefaultRaycastLayers = ~(1 << 2);
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

		public static bool Raycast(Ray ray, float maxDistance, int layerMask) {
			RaycastHit hit;
			return Cast(ray, out hit, maxDistance, layerMask);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) {
			return Cast(ray, out hitInfo, maxDistance, DefaultRaycastLayers);
		}
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			return Cast(ray, out hitInfo, maxDistance, layerMask);
		}
		/// <summary>Nearest hit among the enabled colliders of active scene objects whose layer is in the mask.</summary>
		static bool Cast(Ray ray, out RaycastHit best, float maxDistance, int layerMask) {
			best = new RaycastHit();
			bool found = false;
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				RaycastHit h;
				if ((layerMask & (1 << c.gameObject.layer)) == 0 || !c.Raycast(ray, out h, maxDistance)) continue;
				if (!found || h.distance < best.distance) { best = h; found = true; }
			}
			return found;
		}
		internal static IEnumerable<Collider> Solid() {
			foreach (Object o in Object.FindObjectsOfType(typeof(Collider))) {
				Collider c = (Collider)o;
				if (c.Live && !c.isTrigger) yield return c;
			}
		}
		internal static bool Overlap(Bounds a, Bounds b) {
			Vector3 a0 = a.min, a1 = a.max, b0 = b.min, b1 = b.max;
			return a0.x <= b1.x && a1.x >= b0.x && a0.y <= b1.y && a1.y >= b0.y && a0.z <= b1.z && a1.z >= b0.z;
		}
		/// <summary>World axis-aligned box around a local box (center, size) under the transform's position, rotation and scale.</summary>
		internal static Bounds WorldBox(Transform t, Vector3 center, Vector3 size) {
			Vector3 s = t.lossyScale;
			Quaternion r = t.rotation;
			Vector3 e = Vector3.Scale(size, s) * 0.5f, ax = r * Vector3.right, ay = r * Vector3.up, az = r * Vector3.forward;
			Vector3 ext = new Vector3(
				Math.Abs(ax.x * e.x) + Math.Abs(ay.x * e.y) + Math.Abs(az.x * e.z),
				Math.Abs(ax.y * e.x) + Math.Abs(ay.y * e.y) + Math.Abs(az.y * e.z),
				Math.Abs(ax.z * e.x) + Math.Abs(ay.z * e.y) + Math.Abs(az.z * e.z));
			return new Bounds(t.position + r * Vector3.Scale(center, s), ext * 2f);
		}
	}

	/// <summary>Editor-only drawing; nothing is drawn.</summary>
	public static class Gizmos {
		public static void DrawSphere(Vector3 center, float radius) { }
	}

	public static class ScreenCapture {
		/// <summary>Writes a blank (black) PNG of the screen size times superSize to the path (relative to the working directory).</summary>
		public static void CaptureScreenshot(string filename, int superSize) {
			int k = Math.Max(1, superSize), w = Math.Max(1, Screen.width * k), h = Math.Max(1, Screen.height * k);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true)) {
				byte[] row = new byte[1 + w * 3];
				for (int y = 0; y < h; y++) z.Write(row, 0, row.Length);
			}
			string dir = Path.GetDirectoryName(Path.GetFullPath(filename));
			Directory.CreateDirectory(dir);
			using (FileStream f = File.Create(filename)) {
				f.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
				byte[] ihdr = new byte[13];
				BigEndian(ihdr, 0, (uint)w); BigEndian(ihdr, 4, (uint)h);
				ihdr[8] = 8; ihdr[9] = 2;	// 8-bit RGB
				Chunk(f, "IHDR", ihdr);
				Chunk(f, "IDAT", raw.ToArray());
				Chunk(f, "IEND", new byte[0]);
			}
		}
		static void BigEndian(byte[] b, int at, uint v) { b[at] = (byte)(v >> 24); b[at + 1] = (byte)(v >> 16); b[at + 2] = (byte)(v >> 8); b[at + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data) {
			byte[] head = new byte[8];
			BigEndian(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			uint crc = 0xFFFFFFFFu;
			for (int i = 4; i < 8 + data.Length; i++) {
				crc ^= i < 8 ? head[i] : data[i - 8];
				for (int j = 0; j < 8; j++) crc = (crc & 1) != 0 ? 0xEDB88320u ^ (crc >> 1) : crc >> 1;
			}
			byte[] tail = new byte[4];
			BigEndian(tail, 0, ~crc);
			s.Write(head, 0, 8); s.Write(data, 0, data.Length); s.Write(tail, 0, 4);
		}
	}
}
