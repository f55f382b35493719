// Stand-in for UnityEngine.Object (Unity 4 API): names, instance ids, the destroyed-is-null test,
// Destroy at the end of the frame, Instantiate as a copy of the GameObject tree, and scene queries.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Object
	{
		[NonSerialized] internal int m_instanceId = CloneSupport.NextId();
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] string m_name;
		[NonSerialized] public HideFlags hideFlags;

		/// <summary>
		/// A destroyed object still gives its stored name in this stub, unlike Unity, which throws
		/// a MissingReferenceException when the name of a destroyed object is read.
		/// </summary>
		public virtual string name { get { return m_name ?? string.Empty; } set { m_name = value; } }

		static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.m_destroyed; }
		public static bool operator ==(Object a, Object b)
		{
			bool an = IsNull(a), bn = IsNull(b);
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !IsNull(o); }
		public override bool Equals(object o) { return (o == null && m_destroyed) || ReferenceEquals(this, o); }
		public override int GetHashCode() { return m_instanceId; }
		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { Engine.Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { Engine.Destroy(obj, t); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static Object Instantiate(Object original) { return Engine.Clone(original, null, null); }
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return Engine.Clone(original, position, rotation); }

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		public static Object FindObjectOfType(Type type) { return FindObjectsOfType(type).FirstOrDefault(); }
		/// <summary>Active scene objects of the type (GameObjects or components), in an array of that
		/// type as Unity gives it.</summary>
		public static Object[] FindObjectsOfType(Type type) { return Engine.Find(type, false, false); }
		public static Object[] FindSceneObjectsOfType(Type type) { return Engine.Find(type, true, false); }
		public static Object[] FindObjectsOfTypeIncludingAssets(Type type) { return Engine.Find(type, true, true); }
	}

	public enum HideFlags { HideAndDontSave = 13 }
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }
	public enum Space { World = 0, Self = 1 }
}
