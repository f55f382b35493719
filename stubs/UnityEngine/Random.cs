// Stand-in for UnityEngine.Random (Unity 4 API): one seeded generator (System.Random), so runs repeat exactly.
using System;

namespace UnityEngine
{
	public sealed class Random
	{
		static int s_seed;
		static System.Random s_rng = new System.Random(0);

		// Setting the seed restarts the sequence.
		public static int seed
		{
			get { return s_seed; }
			set { s_seed = value; s_rng = new System.Random(value); }
		}

		// 0..1, both ends included.
		public static float value { get { return (float)(s_rng.Next(0x1000001) / (double)0x1000000); } }

		public static float Range(float min, float max) { return min + (max - min) * value; }

		// max excluded; min when the two are equal; (max, min] when they are swapped.
		public static int Range(int min, int max)
		{
			if (min < max) return s_rng.Next(min, max);
			if (min > max) return (int)(min - (long)(s_rng.NextDouble() * ((long)min - max)));
			return min;
		}

		public static Vector3 onUnitSphere
		{
			get
			{
				float z = Range(-1f, 1f), angle = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(Math.Max(0f, 1f - z * z));
				return new Vector3(r * Mathf.Cos(angle), r * Mathf.Sin(angle), z);
			}
		}
		public static Vector3 insideUnitSphere { get { return onUnitSphere * (float)Math.Pow(value, 1.0 / 3.0); } }
		public static Vector2 insideUnitCircle
		{
			get
			{
				float angle = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(angle), r * Mathf.Sin(angle));
			}
		}
	}
}
