// Stand-in for UnityEngine.Resources and TextAsset (Unity 4 API): loads from Engine.ResourcesPath.
// A text file is a TextAsset; NAME.prefab.json is a prefab (an asset GameObject, never awake):
//   {"name": "...", "active": true, "tag": "...", "layer": 0, "position": [x,y,z], "rotation": [x,y,z],
//    "scale": [x,y,z], "components": [{"type": "Class", "enabled": true, "fields": {"m_field": value}}],
//    "children": [ ...the same shape... ]}
// A field of an Object type names another resource path, or "#child/path" inside the same prefab.
// A picture or sound asked for by type with no file is a blank Texture2D or a silent AudioClip.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		internal byte[] m_bytes;
		public string text { get { return Encoding.UTF8.GetString(m_bytes); } }
	}

	public static class Resources
	{
		static readonly Dictionary<string, Object> s_cache = new Dictionary<string, Object>();
		static readonly string[] kTextExtensions = { ".txt", ".csv", ".json", ".xml", ".bytes", ".html", ".htm", ".yaml" };

		internal static void ClearCache() { s_cache.Clear(); }
		internal static IEnumerable<GameObject> LoadedAssets()
		{
			return s_cache.Values.OfType<GameObject>().SelectMany(g => g.transform.SelfAndDescendants().Select(t => t.gameObject));
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static Object Load(string path, Type systemTypeInstance)
		{
			string key = path + "|" + systemTypeInstance.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object result = LoadUncached(path, systemTypeInstance);
			if (result != null) s_cache[key] = result;
			return result;
		}

		static Object LoadUncached(string path, Type type)
		{
			string full = Path.Combine(Engine.ResourcesPath, path);
			string shortName = Path.GetFileName(path);
			if (File.Exists(full + ".prefab.json"))
			{
				GameObject go = (GameObject)Load(path + ".prefab.json#", typeof(GameObject));
				if (type == typeof(Object) || type == typeof(GameObject)) return go;
				return typeof(Component).IsAssignableFrom(type) ? go.GetComponent(type) : null;
			}
			if (path.EndsWith(".prefab.json#"))
			{
				string file = Path.Combine(Engine.ResourcesPath, path.Substring(0, path.Length - 1));
				return PrefabLoader.Load(JsonDocument.Parse(File.ReadAllText(file)).RootElement);
			}
			if (type == typeof(Object) || type == typeof(TextAsset))
				foreach (string ext in kTextExtensions)
					if (File.Exists(full + ext))
						return new TextAsset { name = shortName, m_bytes = File.ReadAllBytes(full + ext) };
			// Unity's Resources.Load returns null when no such asset exists, but this stub never
			// returns null for a Texture2D, Texture or AudioClip request.
			if (type == typeof(Texture2D) || type == typeof(Texture))
				return new Texture2D(4, 4) { name = shortName };
			if (type == typeof(AudioClip))
				return AudioClip.Create(shortName, 44100, 1, 44100, false, false);
			return null;
		}

		public static Object[] FindObjectsOfTypeAll(Type type) { return Engine.Find(type, true, true); }
		/// <summary>
		/// Nothing is unloaded and the cache is kept, unlike Unity, which frees assets no longer
		/// referenced before its operation completes.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { m_done = true }; }
	}

	/// <summary>Stand-in only: builds an asset GameObject tree from a prefab's JSON.</summary>
	internal static class PrefabLoader
	{
		const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		internal static GameObject Load(JsonElement root)
		{
			List<Action> links = new List<Action>();
			GameObject go = Build(root, null, links, null);
			foreach (Action link in links) link();
			return go;
		}

		static GameObject Build(JsonElement e, Transform parent, List<Action> links, GameObject prefabRoot)
		{
			JsonElement v;
			GameObject go = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "Prefab", false);
			go.m_isAsset = true;
			if (prefabRoot == null) prefabRoot = go;
			if (e.TryGetProperty("active", out v)) go.m_activeSelf = v.GetBoolean();
			if (e.TryGetProperty("tag", out v)) go.m_tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) go.layer = v.GetInt32();
			if (parent != null) { go.transform.m_parent = parent; parent.m_children.Add(go.transform); }
			if (e.TryGetProperty("position", out v)) go.transform.localPosition = (Vector3)Convert(v, typeof(Vector3), null, prefabRoot);
			if (e.TryGetProperty("rotation", out v)) go.transform.localRotation = Quaternion.Euler((Vector3)Convert(v, typeof(Vector3), null, prefabRoot));
			if (e.TryGetProperty("scale", out v)) go.transform.localScale = (Vector3)Convert(v, typeof(Vector3), null, prefabRoot);
			if (e.TryGetProperty("components", out v))
				foreach (JsonElement c in v.EnumerateArray())
				{
					string typeName = c.GetProperty("type").GetString();
					Type t = Engine.FindType(typeName);
					if (t == null) { Debug.LogError("The prefab " + prefabRoot.name + " names a missing script " + typeName); continue; }
					Component comp = go.AddComponent(t);
					JsonElement en;
					if (comp is Behaviour && c.TryGetProperty("enabled", out en)) ((Behaviour)comp).m_enabled = en.GetBoolean();
					JsonElement fields;
					if (c.TryGetProperty("fields", out fields))
						foreach (JsonProperty p in fields.EnumerateObject())
						{
							FieldInfo f = FindField(t, p.Name);
							if (f == null) { Debug.LogError("The prefab " + prefabRoot.name + " sets a missing field " + typeName + "." + p.Name); continue; }
							JsonElement value = p.Value.Clone();
							GameObject root = prefabRoot;
							links.Add(() => f.SetValue(comp, Convert(value, f.FieldType, null, root)));
						}
				}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement c in v.EnumerateArray()) Build(c, go.transform, links, prefabRoot);
			return go;
		}

		static FieldInfo FindField(Type t, string name)
		{
			for (; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(name, kFields | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			return null;
		}

		static float[] Floats(JsonElement e) { return e.EnumerateArray().Select(x => x.GetSingle()).ToArray(); }

		internal static object Convert(JsonElement e, Type type, object unused, GameObject prefabRoot)
		{
			if (e.ValueKind == JsonValueKind.Null) return null;
			if (type == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (type == typeof(bool)) return e.GetBoolean();
			if (type.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(type, e.GetString()) : Enum.ToObject(type, e.GetInt32());
			if (type.IsPrimitive) return System.Convert.ChangeType(e.GetDouble(), type);
			if (type == typeof(Vector2)) { float[] f = Floats(e); return new Vector2(f[0], f[1]); }
			if (type == typeof(Vector3)) { float[] f = Floats(e); return new Vector3(f[0], f[1], f[2]); }
			if (type == typeof(Vector4)) { float[] f = Floats(e); return new Vector4(f[0], f[1], f[2], f[3]); }
			if (type == typeof(Quaternion)) { float[] f = Floats(e); return f.Length == 3 ? Quaternion.Euler(f[0], f[1], f[2]) : new Quaternion(f[0], f[1], f[2], f[3]); }
			if (type == typeof(Color)) { float[] f = Floats(e); return new Color(f[0], f[1], f[2], f.Length > 3 ? f[3] : 1f); }
			if (type == typeof(Rect)) { float[] f = Floats(e); return new Rect(f[0], f[1], f[2], f[3]); }
			if (typeof(Object).IsAssignableFrom(type))
			{
				string path = e.GetString();
				if (path.StartsWith("#"))
				{
					Transform t = path.Length == 1 ? prefabRoot.transform : prefabRoot.transform.Find(path.Substring(1));
					if (t == null) return null;
					return type == typeof(GameObject) ? (object)t.gameObject : type == typeof(Object) ? t.gameObject : t.GetComponent(type);
				}
				Object o = Resources.Load(path, typeof(Component).IsAssignableFrom(type) ? typeof(Object) : type);
				if (o is GameObject && typeof(Component).IsAssignableFrom(type)) return ((GameObject)o).GetComponent(type);
				return type.IsInstanceOfType(o) ? o : null;
			}
			if (type.IsArray)
			{
				Type et = type.GetElementType();
				List<JsonElement> items = e.EnumerateArray().ToList();
				Array a = Array.CreateInstance(et, items.Count);
				for (int i = 0; i < items.Count; i++) a.SetValue(Convert(items[i], et, null, prefabRoot), i);
				return a;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(type);
				Type et = type.GetGenericArguments()[0];
				foreach (JsonElement item in e.EnumerateArray()) list.Add(Convert(item, et, null, prefabRoot));
				return list;
			}
			object obj = CloneSupport.New(type);
			foreach (JsonProperty p in e.EnumerateObject())
			{
				FieldInfo f = FindField(type, p.Name);
				if (f != null) f.SetValue(obj, Convert(p.Value, f.FieldType, null, prefabRoot));
			}
			return obj;
		}
	}
}
