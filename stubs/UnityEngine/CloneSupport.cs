// Stand-in only: copies a component's fields for Instantiate the way Unity's serializer does, with
// references into the copied tree pointed at their copies.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class CloneSupport
	{
		static int s_nextId = 1;
		internal static int NextId() { return s_nextId++; }
		static readonly object Skip = new object();
		const BindingFlags kFields = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Unity copies public and [SerializeField] fields of scripts; the engine's own
		/// components keep all their state except what is marked [NonSerialized].</summary>
		static bool Serialized(FieldInfo f, bool engineType)
		{
			if (f.IsStatic || f.IsInitOnly || f.IsLiteral || f.IsNotSerialized) return false;
			if (engineType || f.IsPublic) return true;
			foreach (object a in f.GetCustomAttributes(true)) if (a.GetType().Name == "SerializeField") return true;
			return false;
		}

		internal static void CopyFields(object src, object dst, Dictionary<Object, Object> map)
		{
			for (Type t = src.GetType(); t != null && t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object) && t != typeof(object); t = t.BaseType)
			{
				bool engineType = t.Namespace == "UnityEngine";
				foreach (FieldInfo f in t.GetFields(kFields))
				{
					if (!Serialized(f, engineType)) continue;
					object v = CopyValue(f.GetValue(src), f.FieldType, map, 0);
					if (v != Skip) f.SetValue(dst, v);
				}
			}
		}

		/// <summary>A serialized class as Unity's serializer makes one: by its parameterless
		/// constructor, or with none run when it has none.</summary>
		internal static object New(Type t)
		{
			return t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null
				? Activator.CreateInstance(t, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);
		}

		static object CopyValue(object v, Type type, Dictionary<Object, Object> map, int depth)
		{
			// A null value stays null in the copy, where Unity's serializer gives an empty string,
			// array or list, or a new instance for a field of a serializable class.
			if (v == null) return null;
			Object o = v as Object;
			if (o != null) { Object m; return map.TryGetValue(o, out m) ? m : o; }
			Type vt = v.GetType();
			if (vt.IsPrimitive || vt.IsEnum || v is string || v is decimal) return v;
			if (typeof(Delegate).IsAssignableFrom(vt)) return Skip;
			if (depth > 7) return Skip;
			if (vt.IsArray && vt.GetArrayRank() == 1)
			{
				Array a = (Array)v;
				Array copy = Array.CreateInstance(vt.GetElementType(), a.Length);
				for (int i = 0; i < a.Length; i++)
				{
					object e = CopyValue(a.GetValue(i), vt.GetElementType(), map, depth + 1);
					copy.SetValue(e == Skip ? null : e, i);
				}
				return copy;
			}
			if (vt.IsGenericType && vt.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList list = (IList)Activator.CreateInstance(vt);
				Type et = vt.GetGenericArguments()[0];
				foreach (object e in (IList)v) { object c = CopyValue(e, et, map, depth + 1); list.Add(c == Skip ? null : c); }
				return list;
			}
			if (vt.IsValueType) return v;
			if (!vt.IsSerializable || vt.IsGenericType || typeof(IDictionary).IsAssignableFrom(vt)) return Skip;
			object n = New(vt);
			for (Type t = vt; t != null && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields(kFields))
				{
					if (!Serialized(f, t.Namespace == "UnityEngine")) continue;
					object c = CopyValue(f.GetValue(v), f.FieldType, map, depth + 1);
					if (c != Skip) f.SetValue(n, c);
				}
			return n;
		}
	}
}
