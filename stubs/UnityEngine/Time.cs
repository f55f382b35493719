// Stand-in for UnityEngine.Time (Unity 4 API): advanced only by Engine.Step, never by the wall clock.
namespace UnityEngine
{
	public static class Time
	{
		static float s_time, s_deltaTime, s_realtime, s_unscaledDelta, s_levelStart, s_timeScale = 1f;
		static int s_frameCount;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float smoothDeltaTime { get { return s_deltaTime; } }
		public static float unscaledDeltaTime { get { return s_unscaledDelta; } }
		public static float unscaledTime { get { return s_realtime; } }
		public static float fixedDeltaTime { get; set; } = 0.02f;
		public static float fixedTime { get { return s_time; } }
		public static float maximumDeltaTime { get; set; } = 0.3333333f;
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static float timeSinceLevelLoad { get { return s_time - s_levelStart; } }
		public static int frameCount { get { return s_frameCount; } }
		public static int captureFramerate { get; set; }
		public static float timeScale { get { return s_timeScale; } set { s_timeScale = value; } }

		internal static void Advance(float dt)
		{
			s_frameCount++;
			s_unscaledDelta = dt;
			s_deltaTime = dt * s_timeScale;
			s_time += s_deltaTime;
			s_realtime += dt;
		}
		internal static void LevelLoaded() { s_levelStart = s_time; }
		internal static void ResetClock()
		{
			s_time = s_deltaTime = s_realtime = s_unscaledDelta = s_levelStart = 0f;
			s_timeScale = 1f;
			s_frameCount = 0;
		}
	}
}
