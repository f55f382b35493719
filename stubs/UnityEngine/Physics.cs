// Stand-in for UnityEngine's physics (Unity 4 API): colliders as spheres and boxes, trigger
// enter/stay/exit between colliders each frame (a Rigidbody on one side, as in Unity) and
// OverlapSphere by layer mask. No dynamics: a Rigidbody only holds its state.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		[NonSerialized] internal bool m_enabled = true;
		public bool isTrigger;
		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Rigidbody attachedRigidbody
		{
			get { for (Transform t = transform; t != null; t = t.m_parent) { Rigidbody r = t.gameObject.GetComponent<Rigidbody>(); if (r != null) return r; } return null; }
		}
		/// <summary>The world-space box around the collider.</summary>
		public Bounds bounds { get { Bounds b = LocalBounds(); return TransformBounds(b); } }
		internal virtual Bounds LocalBounds() { return new Bounds(Vector3.zero, Vector3.one); }
		internal Bounds TransformBounds(Bounds local)
		{
			Matrix4x4 m = transform.localToWorldMatrix;
			Vector3 c = m.MultiplyPoint3x4(local.center);
			Vector3 e = local.extents;
			Vector3 ax = m.MultiplyVector(new Vector3(e.x, 0, 0)), ay = m.MultiplyVector(new Vector3(0, e.y, 0)), az = m.MultiplyVector(new Vector3(0, 0, e.z));
			Vector3 ext = new Vector3(Mathf.Abs(ax.x) + Mathf.Abs(ay.x) + Mathf.Abs(az.x), Mathf.Abs(ax.y) + Mathf.Abs(ay.y) + Mathf.Abs(az.y), Mathf.Abs(ax.z) + Mathf.Abs(ay.z) + Mathf.Abs(az.z));
			return new Bounds(c, ext * 2f);
		}
		public Vector3 ClosestPointOnBounds(Vector3 position)
		{
			Bounds b = bounds;
			return Vector3.Max(b.min, Vector3.Min(b.max, position));
		}
		internal virtual bool OverlapsSphere(Vector3 center, float radius)
		{
			return (ClosestPointOnBounds(center) - center).sqrMagnitude <= radius * radius;
		}
		internal bool Overlaps(Collider other)
		{
			SphereCollider s = other as SphereCollider;
			if (s != null) return OverlapsSphere(s.WorldCenter, s.WorldRadius);
			SphereCollider me = this as SphereCollider;
			if (me != null) return other.OverlapsSphere(me.WorldCenter, me.WorldRadius);
			return bounds.Intersects(other.bounds);
		}
	}

	public class SphereCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public float radius = 0.5f;
		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal float WorldRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}
		internal override Bounds LocalBounds() { return new Bounds(center, Vector3.one * radius * 2f); }
		internal override bool OverlapsSphere(Vector3 c, float r) { float d = WorldRadius + r; return (WorldCenter - c).sqrMagnitude <= d * d; }
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>Unity 4's half size.</summary>
		public Vector3 extents { get { return size * 0.5f; } set { size = value * 2f; } }
		internal override Bounds LocalBounds() { return new Bounds(center, size); }
		internal override bool OverlapsSphere(Vector3 c, float r)
		{
			// Exact for a rotated box: the sphere's centre is taken into the box's space.
			Vector3 local = transform.InverseTransformPoint(c) - center;
			Vector3 half = size * 0.5f;
			Vector3 closest = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y), Mathf.Clamp(local.z, -half.z, half.z));
			Vector3 world = transform.TransformPoint(closest + center);
			return (world - c).sqrMagnitude <= r * r;
		}
	}

	public class MeshCollider : Collider
	{
		public Mesh sharedMesh;
		internal override Bounds LocalBounds() { return sharedMesh != null ? sharedMesh.bounds : new Bounds(Vector3.zero, Vector3.zero); }
	}

	public class Rigidbody : Component
	{
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		/// <summary>
		/// Unity applies MovePosition and MoveRotation at the next physics step; this stub moves
		/// the transform at once.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion r) { transform.rotation = r; }
	}

	public static class Physics
	{
		static readonly HashSet<long> s_touching = new HashSet<long>();
		static readonly Dictionary<long, KeyValuePair<Collider, Collider>> s_pairs = new Dictionary<long, KeyValuePair<Collider, Collider>>();

		static readonly HashSet<int> s_ignoredLayerPairs = new HashSet<int>();

		internal static void ResetState() { s_touching.Clear(); s_pairs.Clear(); s_ignoredLayerPairs.Clear(); }

		/// <summary>The layer collision matrix of the project's settings: colliders of the two layers
		/// send each other no trigger messages.</summary>
		public static void IgnoreLayerCollision(int layer1, int layer2) { IgnoreLayerCollision(layer1, layer2, true); }
		/// <summary>
		/// Unity rejects layer numbers outside 0 to 31; this stub stores any pair. The key is the
		/// smaller layer times 32 plus the larger, so (3, 5) and (5, 3) share key 101.
		/// </summary>
		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore)
		{
			if (ignore) s_ignoredLayerPairs.Add(LayerPair(layer1, layer2)); else s_ignoredLayerPairs.Remove(LayerPair(layer1, layer2));
		}
		public static bool GetIgnoreLayerCollision(int layer1, int layer2) { return s_ignoredLayerPairs.Contains(LayerPair(layer1, layer2)); }
		static int LayerPair(int a, int b) { return Mathf.Min(a, b) * 32 + Mathf.Max(a, b); }
		internal static void Forget(GameObject go)
		{
			foreach (long k in s_pairs.Where(p => p.Value.Key.gameObject == (object)go || p.Value.Value.gameObject == (object)go).Select(p => p.Key).ToList())
			{ s_pairs.Remove(k); s_touching.Remove(k); }
		}

		static IEnumerable<Collider> Live()
		{
			return Engine.SceneObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.m_components.OfType<Collider>()).Where(c => !c.m_destroyed && c.m_enabled);
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask)
		{
			return Live().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0 && c.OverlapsSphere(position, radius)).ToArray();
		}

		/// <summary>Stand-in only: one physics step; sends OnTriggerEnter/Stay/Exit, as Unity does, to
		/// both colliders' objects (and to a rigidbody's object above them).</summary>
		internal static void Simulate()
		{
			List<Collider> live = Live().ToList();
			HashSet<long> now = new HashSet<long>();
			for (int i = 0; i < live.Count; i++)
				for (int j = i + 1; j < live.Count; j++)
				{
					Collider a = live[i], b = live[j];
					if (!a.isTrigger && !b.isTrigger) continue;
					if (a.gameObject == b.gameObject) continue;
					if (GetIgnoreLayerCollision(a.gameObject.layer, b.gameObject.layer)) continue;
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if (ra == null && rb == null) continue;
					if (ra != null && ra == rb) continue;
					if (!a.Overlaps(b)) continue;
					long key = a.m_instanceId < b.m_instanceId ? ((long)a.m_instanceId << 32) | (uint)b.m_instanceId : ((long)b.m_instanceId << 32) | (uint)a.m_instanceId;
					now.Add(key);
					s_pairs[key] = new KeyValuePair<Collider, Collider>(a, b);
				}
			foreach (long key in now)
			{
				var p = s_pairs[key];
				Notify(p.Key, p.Value, s_touching.Contains(key) ? "OnTriggerStay" : "OnTriggerEnter");
			}
			foreach (long key in s_touching.Where(k => !now.Contains(k)).ToList())
			{
				var p = s_pairs[key];
				s_pairs.Remove(key);
				if (p.Key == null || p.Value == null || !p.Key.m_enabled || !p.Value.m_enabled) continue;
				if (!p.Key.gameObject.activeInHierarchy || !p.Value.gameObject.activeInHierarchy) continue;
				Notify(p.Key, p.Value, "OnTriggerExit");
			}
			s_touching.Clear();
			s_touching.UnionWith(now);
		}

		static void Notify(Collider a, Collider b, string message)
		{
			Send(a, b, message);
			if (a != null && b != null) Send(b, a, message);
		}

		static void Send(Collider self, Collider other, string message)
		{
			if (self == null || other == null) return;
			Messages.Send(self.gameObject, message, other);
			Rigidbody r = self.attachedRigidbody;
			if (r != null && r.gameObject != self.gameObject) Messages.Send(r.gameObject, message, other);
		}
	}
}
