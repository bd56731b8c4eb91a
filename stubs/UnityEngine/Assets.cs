// Stand-in for the Unity engine's art assets (Material, Texture, Texture2D, Sprite, Mesh, AudioClip, AnimationClip with its
// AnimationEvents), written from the callers in src/. Nothing is rendered or decoded beyond image sizes;
// a material is a list of named shader properties (a .mat JSON may list them: {"properties":[{"name":"_Color",
// "color":{"r":1,"g":1,"b":1,"a":1}}]}), and HasProperty answers whether a property is in that list.
using System;
using System.Collections.Generic;

namespace UnityEngine {
	public class Material : Object {
		[Serializable]
		public class Property {
			public string name;
			public Color color = Color.white;
			public Texture texture;
			public Vector2 offset, scale = new Vector2(1f, 1f);
		}
		public string shaderName = "Standard";
		public List<Property> properties = new List<Property>();

		public Material() { }
		public Material(Material source) {
			name = source.name;
			shaderName = source.shaderName;
			foreach (Property p in source.properties)
				properties.Add(new Property { name = p.name, color = p.color, texture = p.texture, offset = p.offset, scale = p.scale });
		}
		Property Get(string name, bool create) {
			foreach (Property p in properties) if (p.name == name) return p;
			if (!create) return null;
			Property n = new Property { name = name };
			properties.Add(n);
			return n;
		}
		public bool HasProperty(string name) { return Get(name, false) != null; }
		public Color GetColor(string name) { Property p = Get(name, false); return p != null ? p.color : new Color(0f, 0f, 0f, 0f); }
		public void SetColor(string name, Color value) { Get(name, true).color = value; }
		public Texture GetTexture(string name) { Property p = Get(name, false); return p != null ? p.texture : null; }
		public void SetTexture(string name, Texture value) { Get(name, true).texture = value; }
		public void SetTextureOffset(string name, Vector2 value) { Get(name, true).offset = value; }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
	}

	public class Texture : Object {
		protected int w, h;
		public virtual int width { get { return w; } set { w = value; } }
		public virtual int height { get { return h; } set { h = value; } }
	}

	/// <summary>Pixels in memory (RGBA, row by row from the bottom).</summary>
	public sealed class Texture2D : Texture {
		Color[] pixels;
		public Texture2D(int width, int height) {
			if (width <= 0 || height <= 0) throw new ArgumentException("Texture2D: width and height must be positive");
			w = width; h = height;
			pixels = new Color[width * height];
		}
		public void SetPixels(Color[] colors) {
			if (colors == null || colors.Length != w * h) throw new ArgumentException("Texture2D.SetPixels: array size does not match " + w + "x" + h);
			pixels = (Color[])colors.Clone();
		}
		public void Apply() { }
		/// <summary>New size; the pixels become black.</summary>
		public bool Resize(int width, int height) {
			if (width <= 0 || height <= 0) return false;
			w = width; h = height;
			pixels = new Color[width * height];
			return true;
		}
	}

	public sealed class Sprite : Object { }
	public sealed class Mesh : Object { }

	/// <summary>Marker files hold no audio, so a clip's length is 1 s unless its asset says otherwise.</summary>
	public sealed class AudioClip : Object {
		public float length = 1f;
	}
	public sealed class AnimationClip : Object {
		public float length = 1f;
		public WrapMode wrapMode = WrapMode.Once;
		/// <summary>Sent by name to the Animation's GameObject when the playing clip crosses their time.</summary>
		public AnimationEvent[] events = new AnimationEvent[0];
	}
	public sealed class AnimationEvent {
		public float time { get; set; }
		public string functionName { get; set; }
	}
}
