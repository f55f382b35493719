// Stand-in for UnityEngine.Mathf (Unity 4 API): float math helpers with Unity's rounding, clamping and angle rules.
using System;

namespace UnityEngine
{
	public struct Mathf
	{
		public const float PI = 3.14159274f;
		public const float Infinity = float.PositiveInfinity;
		public const float NegativeInfinity = float.NegativeInfinity;
		public const float Deg2Rad = 0.0174532924f;
		public const float Rad2Deg = 57.29578f;
		public static readonly float Epsilon = float.Epsilon;

		public static float Sin(float f) { return (float)Math.Sin(f); }
		public static float Cos(float f) { return (float)Math.Cos(f); }
		public static float Tan(float f) { return (float)Math.Tan(f); }
		public static float Asin(float f) { return (float)Math.Asin(f); }
		public static float Acos(float f) { return (float)Math.Acos(f); }
		public static float Atan(float f) { return (float)Math.Atan(f); }
		public static float Atan2(float y, float x) { return (float)Math.Atan2(y, x); }
		public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
		public static float Abs(float f) { return Math.Abs(f); }
		public static int Abs(int value) { return Math.Abs(value); }
		public static float Pow(float f, float p) { return (float)Math.Pow(f, p); }
		public static float Exp(float power) { return (float)Math.Exp(power); }
		public static float Log(float f) { return (float)Math.Log(f); }
		public static float Log(float f, float p) { return (float)Math.Log(f, p); }
		public static float Log10(float f) { return (float)Math.Log10(f); }
		public static float Ceil(float f) { return (float)Math.Ceiling(f); }
		public static float Floor(float f) { return (float)Math.Floor(f); }
		public static float Round(float f) { return (float)Math.Round(f); }
		public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
		public static int FloorToInt(float f) { return (int)Math.Floor(f); }
		public static int RoundToInt(float f) { return (int)Math.Round(f); }
		public static float Sign(float f) { return f >= 0f ? 1f : -1f; }

		public static float Min(float a, float b) { return a < b ? a : b; }
		public static int Min(int a, int b) { return a < b ? a : b; }
		public static float Max(float a, float b) { return a > b ? a : b; }
		public static int Max(int a, int b) { return a > b ? a : b; }
		public static float Min(params float[] values)
		{
			if (values.Length == 0) return 0f;
			float r = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] < r) r = values[i];
			return r;
		}
		public static int Min(params int[] values)
		{
			if (values.Length == 0) return 0;
			int r = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] < r) r = values[i];
			return r;
		}
		public static float Max(params float[] values)
		{
			if (values.Length == 0) return 0f;
			float r = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] > r) r = values[i];
			return r;
		}
		public static int Max(params int[] values)
		{
			if (values.Length == 0) return 0;
			int r = values[0];
			for (int i = 1; i < values.Length; i++) if (values[i] > r) r = values[i];
			return r;
		}

		public static float Clamp(float value, float min, float max) { return value < min ? min : value > max ? max : value; }
		public static int Clamp(int value, int min, int max) { return value < min ? min : value > max ? max : value; }
		public static float Clamp01(float value) { return value < 0f ? 0f : value > 1f ? 1f : value; }
		public static float Lerp(float from, float to, float t) { return from + (to - from) * Clamp01(t); }
		public static float LerpAngle(float a, float b, float t) { return a + DeltaAngle(a, b) * Clamp01(t); }
		public static float MoveTowards(float current, float target, float maxDelta)
		{
			return Math.Abs(target - current) <= maxDelta ? target : current + Sign(target - current) * maxDelta;
		}
		public static float MoveTowardsAngle(float current, float target, float maxDelta) { return MoveTowards(current, current + DeltaAngle(current, target), maxDelta); }
		public static float SmoothStep(float from, float to, float t)
		{
			t = Clamp01(t);
			t = -2f * t * t * t + 3f * t * t;
			return to * t + from * (1f - t);
		}
		public static bool Approximately(float a, float b) { return Math.Abs(b - a) < Math.Max(1E-06f * Math.Max(Math.Abs(a), Math.Abs(b)), Epsilon * 8f); }

		public static float SmoothDamp(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			smoothTime = Math.Max(0.0001f, smoothTime);
			float omega = 2f / smoothTime, k = omega * deltaTime;
			float exp = 1f / (1f + k + 0.48f * k * k + 0.235f * k * k * k);
			float goal = target, maxChange = maxSpeed * smoothTime;
			float change = Clamp(current - target, -maxChange, maxChange);
			target = current - change;
			float temp = (currentVelocity + omega * change) * deltaTime;
			currentVelocity = (currentVelocity - omega * temp) * exp;
			float result = target + (change + temp) * exp;
			if (goal - current > 0f == result > goal)
			{
				result = goal;
				currentVelocity = (result - goal) / deltaTime;
			}
			return result;
		}
		public static float SmoothDampAngle(float current, float target, ref float currentVelocity, float smoothTime, float maxSpeed, float deltaTime)
		{
			return SmoothDamp(current, current + DeltaAngle(current, target), ref currentVelocity, smoothTime, maxSpeed, deltaTime);
		}

		public static float Repeat(float t, float length) { return t - Floor(t / length) * length; }
		public static float PingPong(float t, float length) { t = Repeat(t, length * 2f); return length - Math.Abs(t - length); }
		public static float InverseLerp(float from, float to, float value)
		{
			if (from < to) return value < from ? 0f : value > to ? 1f : (value - from) / (to - from);
			if (from > to) return value < to ? 1f : value > from ? 0f : 1f - (value - to) / (from - to);
			return 0f;
		}
		public static float DeltaAngle(float current, float target)
		{
			float d = Repeat(target - current, 360f);
			return d > 180f ? d - 360f : d;
		}

		public static bool IsPowerOfTwo(int value) { return value > 0 && (value & (value - 1)) == 0; }
		public static int NextPowerOfTwo(int value)
		{
			int p = 1;
			while (p < value && p < 0x40000000) p <<= 1;
			return p;
		}
		public static int ClosestPowerOfTwo(int value)
		{
			int next = NextPowerOfTwo(value), prev = next >> 1;
			return prev > 0 && value - prev < next - value ? prev : next;
		}

		// 2D gradient noise in [0, 1], with a fixed hash so every run gives the same field.
		public static float PerlinNoise(float x, float y)
		{
			int ix = FloorToInt(x), iy = FloorToInt(y);
			float fx = x - ix, fy = y - iy;
			float u = Fade(fx), v = Fade(fy);
			float n0 = Lerp(Grad(ix, iy, fx, fy), Grad(ix + 1, iy, fx - 1f, fy), u);
			float n1 = Lerp(Grad(ix, iy + 1, fx, fy - 1f), Grad(ix + 1, iy + 1, fx - 1f, fy - 1f), u);
			return Clamp01(0.5f + 0.5f * Lerp(n0, n1, v));
		}
		static float Fade(float t) { return t * t * t * (t * (t * 6f - 15f) + 10f); }
		static float Grad(int ix, int iy, float dx, float dy)
		{
			uint h = (uint)ix * 0x8da6b343u ^ (uint)iy * 0xd8163841u;
			h ^= h >> 13; h *= 0x5bd1e995u; h ^= h >> 15;
			switch (h & 7)
			{
				case 0: return dx + dy; case 1: return dx - dy; case 2: return -dx + dy; case 3: return -dx - dy;
				case 4: return dx; case 5: return -dx; case 6: return dy; default: return -dy;
			}
		}
	}
}
