// Stand-in for UnityEngine.AnimationCurve (Unity 4 API): keys joined by Hermite segments, with wrap modes past the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();
		WrapMode m_preWrapMode = WrapMode.ClampForever, m_postWrapMode = WrapMode.ClampForever;

		public AnimationCurve() { }
		public AnimationCurve(params Keyframe[] keys) { this.keys = keys; }

		public Keyframe[] keys
		{
			get { return m_keys.ToArray(); }
			set
			{
				m_keys = new List<Keyframe>(value ?? new Keyframe[0]);
				m_keys.Sort((a, b) => a.time.CompareTo(b.time));
			}
		}
		public int length { get { return m_keys.Count; } }
		public Keyframe this[int index] { get { return m_keys[index]; } }
		public WrapMode preWrapMode { get { return m_preWrapMode; } set { m_preWrapMode = value; } }
		public WrapMode postWrapMode { get { return m_postWrapMode; } set { m_postWrapMode = value; } }

		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_keys[0].value;
			float start = m_keys[0].time, end = m_keys[n - 1].time, span = end - start;
			if (time < start) time = Wrap(time, start, span, m_preWrapMode);
			else if (time > end) time = Wrap(time, start, span, m_postWrapMode);
			if (time <= start) return m_keys[0].value;
			if (time >= end) return m_keys[n - 1].value;
			int i = 1;
			while (m_keys[i].time < time) i++;
			Keyframe k0 = m_keys[i - 1], k1 = m_keys[i];
			float dt = k1.time - k0.time;
			if (dt <= 0f) return k1.value;
			float m0 = k0.outTangent * dt, m1 = k1.inTangent * dt;
			if (float.IsInfinity(m0) || float.IsInfinity(m1)) return k0.value;
			float s = (time - k0.time) / dt, s2 = s * s, s3 = s2 * s;
			return (2f * s3 - 3f * s2 + 1f) * k0.value + (s3 - 2f * s2 + s) * m0 + (-2f * s3 + 3f * s2) * k1.value + (s3 - s2) * m1;
		}

		static float Wrap(float time, float start, float span, WrapMode mode)
		{
			if (span <= 0f) return start;
			if (mode == WrapMode.Loop) return start + Mathf.Repeat(time - start, span);
			if (mode == WrapMode.PingPong) return start + Mathf.PingPong(time - start, span);
			return time;
		}

		// Returns the new key's index, or -1 when a key already sits at that time.
		public int AddKey(Keyframe key)
		{
			int i = 0;
			while (i < m_keys.Count && m_keys[i].time < key.time) i++;
			if (i < m_keys.Count && m_keys[i].time == key.time) return -1;
			m_keys.Insert(i, key);
			return i;
		}

		// The new key gets smooth tangents from its neighbours.
		public int AddKey(float time, float value)
		{
			int i = AddKey(new Keyframe(time, value));
			if (i >= 0) SmoothTangents(i, 0f);
			return i;
		}

		// A key moved onto another key's time keeps its old time.
		public int MoveKey(int index, Keyframe key)
		{
			Keyframe old = m_keys[index];
			m_keys.RemoveAt(index);
			int i = AddKey(key);
			if (i < 0)
			{
				key.time = old.time;
				i = AddKey(key);
			}
			return i;
		}

		public void RemoveKey(int index) { m_keys.RemoveAt(index); }

		// weight -1..1 leans the tangent towards the slope before (1) or after (-1) the key.
		public void SmoothTangents(int index, float weight)
		{
			Keyframe k = m_keys[index];
			float tangent = 0f;
			bool hasPrev = index > 0, hasNext = index < m_keys.Count - 1;
			float before = hasPrev ? Slope(m_keys[index - 1], k) : 0f, after = hasNext ? Slope(k, m_keys[index + 1]) : 0f;
			if (hasPrev && hasNext) tangent = (1f + weight) * 0.5f * before + (1f - weight) * 0.5f * after;
			else if (hasPrev) tangent = before;
			else if (hasNext) tangent = after;
			k.inTangent = tangent;
			k.outTangent = tangent;
			m_keys[index] = k;
		}

		static float Slope(Keyframe a, Keyframe b)
		{
			float dt = b.time - a.time;
			return dt > 0f ? (b.value - a.value) / dt : 0f;
		}

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}
	}
}
