// Stand-in for UnityEngine.Time (Unity 4 API): advanced only by Engine.Step, never by the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		static float s_time, s_deltaTime, s_realtime, s_unscaledDelta, s_timeScale = 1f;
		static int s_frameCount;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

		internal static void Advance(float dt)
		{
			s_frameCount++;
			s_unscaledDelta = dt;
			// Unlike Unity, which caps deltaTime at Time.maximumDeltaTime, a long step passes
			// through unclamped.
			s_deltaTime = dt * s_timeScale;
			s_time += s_deltaTime;
			s_realtime += dt;
		}
		internal static void ResetClock()
		{
			s_time = s_deltaTime = s_realtime = s_unscaledDelta = 0f;
			s_timeScale = 1f;
			s_frameCount = 0;
		}
	}
}
