// Stand-in for UnityEngine.RenderSettings, FogMode, QualitySettings and QualityLevel (Unity 4 API):
// the values are kept (nothing is drawn) and go back to their defaults on Engine.Reset.
namespace UnityEngine
{
	public enum FogMode { Linear = 1, Exponential = 2, ExponentialSquared = 3 }
	public enum QualityLevel { Fastest = 0, Fast = 1, Simple = 2, Good = 3, Beautiful = 4, Fantastic = 5 }

	public sealed class RenderSettings
	{
		static RenderSettings() { Restore(); Engine.OnReset += Restore; }
		static void Restore()
		{
			fog = false; fogMode = FogMode.ExponentialSquared; fogColor = Color.gray; fogDensity = 0.01f;
			fogStartDistance = 0f; fogEndDistance = 300f;
		}
		public static bool fog { get; set; }
		public static FogMode fogMode { get; set; }
		public static Color fogColor { get; set; }
		public static float fogDensity { get; set; }
		public static float fogStartDistance { get; set; }
		public static float fogEndDistance { get; set; }
	}

	/// <summary>Six levels named as QualityLevel; the stand-in starts at "Good".</summary>
	public sealed class QualitySettings
	{
		static int s_level;
		static QualitySettings() { Restore(); Engine.OnReset += Restore; }
		static void Restore() { s_level = (int)QualityLevel.Good; }

		public static string[] names { get { return System.Enum.GetNames(typeof(QualityLevel)); } }
		public static QualityLevel currentLevel { get { return (QualityLevel)s_level; } set { SetQualityLevel((int)value); } }
		public static int GetQualityLevel() { return s_level; }
		public static void SetQualityLevel(int index) { s_level = Mathf.Clamp(index, 0, names.Length - 1); }
	}
}
