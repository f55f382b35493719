// Stand-in for UnityEngine.Vector3 (Unity 4 API): a 3D vector with Unity's statics, approximate == and real math.
using System;
using System.Globalization;

namespace UnityEngine
{
	[Serializable]
	public struct Vector3
	{
		public const float kEpsilon = 1E-05f;
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
		public Vector3(float x, float y) { this.x = x; this.y = y; z = 0f; }

		public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
		public static Vector3 one { get { return new Vector3(1f, 1f, 1f); } }
		public static Vector3 up { get { return new Vector3(0f, 1f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }
		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 back { get { return new Vector3(0f, 0f, -1f); } }

		public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
		public float sqrMagnitude { get { return x * x + y * y + z * z; } }
		public Vector3 normalized { get { return Normalize(this); } }

		public void Normalize() { this = Normalize(this); }

		public static Vector3 Normalize(Vector3 value)
		{
			float m = Magnitude(value);
			return m > kEpsilon ? value / m : zero;
		}
		public static float Magnitude(Vector3 a) { return (float)Math.Sqrt(a.x * a.x + a.y * a.y + a.z * a.z); }
		public static float SqrMagnitude(Vector3 a) { return a.x * a.x + a.y * a.y + a.z * a.z; }
		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
		public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
		public static Vector3 Min(Vector3 a, Vector3 b) { return new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)); }
		public static Vector3 Max(Vector3 a, Vector3 b) { return new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)); }
		public static Vector3 Lerp(Vector3 from, Vector3 to, float t) { t = Mathf.Clamp01(t); return new Vector3(from.x + (to.x - from.x) * t, from.y + (to.y - from.y) * t, from.z + (to.z - from.z) * t); }
		public static float Angle(Vector3 from, Vector3 to) { return (float)Math.Acos(Mathf.Clamp(Dot(from.normalized, to.normalized), -1f, 1f)) * Mathf.Rad2Deg; }

		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta)
		{
			Vector3 d = target - current;
			float m = d.magnitude;
			return (m <= maxDistanceDelta || m == 0f) ? target : current + d / m * maxDistanceDelta;
		}

		// Directions turn spherically, lengths change linearly.
		public static Vector3 Slerp(Vector3 from, Vector3 to, float t)
		{
			t = Mathf.Clamp01(t);
			float fm = from.magnitude, tm = to.magnitude;
			if (fm < kEpsilon || tm < kEpsilon) return Lerp(from, to, t);
			float dot = Dot(from, to) / (fm * tm);
			if (dot > 1f - kEpsilon) return Lerp(from, to, t);
			float mag = fm + (tm - fm) * t;
			Vector3 axis = dot < -1f + kEpsilon ? OrthoNormalVectorFast(from / fm) : Cross(from, to).normalized;
			float angle = (float)Math.Acos(dot) * t;
			return RadiansAxis(angle, axis) * (from / fm) * mag;
		}

		public static Vector3 RotateTowards(Vector3 current, Vector3 target, float maxRadiansDelta, float maxMagnitudeDelta)
		{
			float cm = current.magnitude, tm = target.magnitude;
			if (cm > kEpsilon && tm > kEpsilon)
			{
				Vector3 cn = current / cm, tn = target / tm;
				float dot = Dot(cn, tn);
				if (dot > 1f - kEpsilon) return MoveTowards(current, target, maxMagnitudeDelta);
				float angle = (float)Math.Acos(Mathf.Clamp(dot, -1f, 1f));
				Vector3 axis = dot < -1f + kEpsilon ? OrthoNormalVectorFast(cn) : Cross(cn, tn).normalized;
				return RadiansAxis(Math.Min(maxRadiansDelta, angle), axis) * cn * Mathf.MoveTowards(cm, tm, maxMagnitudeDelta);
			}
			return MoveTowards(current, target, maxMagnitudeDelta);
		}

		// A unit vector perpendicular to the unit vector n.
		internal static Vector3 OrthoNormalVectorFast(Vector3 n)
		{
			if (Math.Abs(n.z) > 0.70710678f)
			{
				float k = 1f / (float)Math.Sqrt(n.y * n.y + n.z * n.z);
				return new Vector3(0f, -n.z * k, n.y * k);
			}
			float k2 = 1f / (float)Math.Sqrt(n.x * n.x + n.y * n.y);
			return new Vector3(-n.y * k2, n.x * k2, 0f);
		}

		static Quaternion RadiansAxis(float radians, Vector3 axis) { return Quaternion.AngleAxis(radians * Mathf.Rad2Deg, axis); }

		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
		public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator *(float d, Vector3 a) { return new Vector3(a.x * d, a.y * d, a.z * d); }
		public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
		public static bool operator ==(Vector3 lhs, Vector3 rhs) { return SqrMagnitude(lhs - rhs) < 9.99999944E-11f; }
		public static bool operator !=(Vector3 lhs, Vector3 rhs) { return !(lhs == rhs); }

		public override bool Equals(object other) { return other is Vector3 v && x.Equals(v.x) && y.Equals(v.y) && z.Equals(v.z); }
		public override int GetHashCode() { return x.GetHashCode() ^ (y.GetHashCode() << 2) ^ (z.GetHashCode() >> 2); }
		public override string ToString() { return ToString("F1"); }
		public string ToString(string format)
		{
			return "(" + x.ToString(format, CultureInfo.InvariantCulture) + ", " + y.ToString(format, CultureInfo.InvariantCulture) + ", " + z.ToString(format, CultureInfo.InvariantCulture) + ")";
		}
	}
}
