// Stand-in for UnityEngine.AnimationCurve (Unity 4 API): keys joined by Hermite segments, held at the ends.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	[Serializable]
	public class AnimationCurve
	{
		List<Keyframe> m_keys = new List<Keyframe>();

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

		public float Evaluate(float time)
		{
			int n = m_keys.Count;
			if (n == 0) return 0f;
			if (n == 1) return m_keys[0].value;
			float start = m_keys[0].time, end = m_keys[n - 1].time;
			// Always holds the ends; Unity's curve can loop them by preWrapMode/postWrapMode,
			// absent here.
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

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float tangent = (valueEnd - valueStart) / (timeEnd - timeStart);
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, tangent), new Keyframe(timeEnd, valueEnd, tangent, 0f));
		}
	}
}
