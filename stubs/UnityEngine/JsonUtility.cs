// Stand-in for UnityEngine.JsonUtility, on Newtonsoft.Json, with Unity's serializer rules: public and [SerializeField]
// instance fields (not readonly, not [NonSerialized]) of primitive, string, enum (as int), engine struct (Vector3, Color...),
// [Serializable] class/struct, array or List<T> types; no properties, no Dictionary or other System types; engine object
// fields are left out. Constructors run before fields are filled; ISerializationCallbackReceiver hooks are called.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace UnityEngine {
	public static class JsonUtility {
		const int MaxDepth = 10;
		static readonly object Skip = new object();
		static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint) {
			if (obj == null) return "";
			var sw = new StringWriter(CultureInfo.InvariantCulture);
			using (var w = new JsonTextWriter(sw) { Formatting = prettyPrint ? Formatting.Indented : Formatting.None, Indentation = 4 }) {
				Type t = obj.GetType();
				if (IsLeaf(t) || ElementType(t) != null) { w.WriteStartObject(); w.WriteEndObject(); }
				else WriteObject(w, obj, 0);
			}
			return sw.ToString();
		}

		public static T FromJson<T>(string json) {
			object o = FromJson(json, typeof(T));
			return o == null ? default(T) : (T)o;
		}
		// Like Unity: null for a null or empty string; ArgumentException for bad JSON or an engine-object type.
		public static object FromJson(string json, Type type) {
			if (string.IsNullOrEmpty(json)) return null;
			if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
			JObject jo = Parse(json);
			object obj = Create(type);
			Fill(jo, obj, 0);
			return obj;
		}

		static JObject Parse(string json) {
			JToken tok;
			try { tok = JToken.Parse(json); } catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message); }
			if (!(tok is JObject)) throw new ArgumentException("JSON must represent an object type.");
			return (JObject)tok;
		}

		// --- type rules ---
		static bool IsLeaf(Type t) { return t == typeof(string) || t.IsEnum || (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr)); }
		static bool IsEngineObject(Type t) { return typeof(Object).IsAssignableFrom(t); }
		static Type ElementType(Type t) {
			if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
			return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;
		}
		static bool IsComposite(Type t) {
			if (t.IsAbstract || t.IsInterface || t.IsPointer || t.ContainsGenericParameters || typeof(Delegate).IsAssignableFrom(t)) return false;
			if (t.Assembly == typeof(JsonUtility).Assembly) return t.IsValueType;
			return t.IsDefined(typeof(SerializableAttribute), false) && t.Assembly != typeof(object).Assembly && !(t.Namespace ?? "").StartsWith("System");
		}
		static bool IsSupported(Type t) {
			if (IsLeaf(t)) return true;
			if (IsEngineObject(t)) return false;
			Type e = ElementType(t);
			if (e != null) return ElementType(e) == null && IsSupported(e);
			return IsComposite(t);
		}

		static List<FieldInfo> Fields(Type type) {
			List<FieldInfo> list;
			if (fieldCache.TryGetValue(type, out list)) return list;
			var chain = new List<Type>();
			bool engineType = type.Assembly == typeof(JsonUtility).Assembly;
			for (Type t = type; t != null && t != typeof(object); t = t.BaseType) {
				// The engine's own base classes (Object, MonoBehaviour...) hold no user data.
				if (!engineType && t.Assembly == typeof(JsonUtility).Assembly) break;
				chain.Insert(0, t);
			}
			list = new List<FieldInfo>();
			foreach (Type t in chain)
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSupported(f.FieldType))
						list.Add(f);
			fieldCache[type] = list;
			return list;
		}

		static object Create(Type t) {
			if (t == typeof(string)) return "";
			if (t.IsValueType) return Activator.CreateInstance(t);
			ConstructorInfo c = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			return c != null ? c.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
		}

		// --- writing ---
		static void WriteObject(JsonWriter w, object obj, int depth) {
			var receiver = obj as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnBeforeSerialize();
			w.WriteStartObject();
			if (depth <= MaxDepth)
				foreach (FieldInfo f in Fields(obj.GetType())) {
					w.WritePropertyName(f.Name);
					WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
				}
			w.WriteEndObject();
		}

		static void WriteValue(JsonWriter w, object v, Type t, int depth) {
			if (t == typeof(string)) w.WriteValue((string)v ?? "");
			else if (t.IsEnum) w.WriteValue(Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else if (IsLeaf(t)) w.WriteValue(v);
			else if (ElementType(t) != null) {
				Type e = ElementType(t);
				w.WriteStartArray();
				if (v != null) foreach (object item in (IEnumerable)v) WriteValue(w, item, e, depth);
				w.WriteEndArray();
			}
			else WriteObject(w, v ?? Create(t), depth);
		}

		// --- reading ---
		static void Fill(JObject jo, object target, int depth) {
			foreach (FieldInfo f in Fields(target.GetType())) {
				JToken tok;
				if (!jo.TryGetValue(f.Name, out tok)) continue;
				object v = Read(tok, f.FieldType, f.GetValue(target), depth + 1);
				if (v != Skip) f.SetValue(target, v);
			}
			var receiver = target as ISerializationCallbackReceiver;
			if (receiver != null) receiver.OnAfterDeserialize();
		}

		static object Read(JToken tok, Type t, object existing, int depth) {
			var jv = tok as JValue;
			if (t == typeof(string)) return jv != null && jv.Value != null ? Convert.ToString(jv.Value, CultureInfo.InvariantCulture) : Skip;
			if (IsLeaf(t)) {
				if (jv == null || (tok.Type != JTokenType.Integer && tok.Type != JTokenType.Float && tok.Type != JTokenType.Boolean)) return Skip;
				try {
					if (t.IsEnum) return Enum.ToObject(t, Convert.ToInt64(jv.Value, CultureInfo.InvariantCulture));
					return Convert.ChangeType(jv.Value, t, CultureInfo.InvariantCulture);
				} catch (OverflowException) { return Skip; }
			}
			Type e = ElementType(t);
			if (e != null) {
				var arr = tok as JArray;
				if (arr == null) return Skip;
				IList list = t.IsArray ? (IList)Array.CreateInstance(e, arr.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < arr.Count; i++) {
					object item = Read(arr[i], e, null, depth);
					if (item == Skip) item = Create(e);
					if (t.IsArray) list[i] = item; else list.Add(item);
				}
				return list;
			}
			var jo = tok as JObject;
			if (jo == null || depth > MaxDepth) return Skip;
			object obj = existing ?? Create(t);
			Fill(jo, obj, depth);
			return obj;
		}
	}
}
