// Stand-in for UnityEngine.SystemInfo and SystemLanguage (Unity 4 API): the phone's
// description. The model comes from the Android device stand-in (AndroidDevice.Settings).
namespace UnityEngine
{
	public enum SystemLanguage
	{
		Afrikaans = 0, Arabic = 1, Basque = 2, Belarusian = 3, Bulgarian = 4, Catalan = 5, Chinese = 6, Czech = 7, Danish = 8,
		Dutch = 9, English = 10, Estonian = 11, Faroese = 12, Finnish = 13, French = 14, German = 15, Greek = 16, Hebrew = 17,
		Hugarian = 18, Hungarian = 18, Icelandic = 19, Indonesian = 20, Italian = 21, Japanese = 22, Korean = 23, Latvian = 24,
		Lithuanian = 25, Norwegian = 26, Polish = 27, Portuguese = 28, Romanian = 29, Russian = 30, SerboCroatian = 31,
		Slovak = 32, Slovenian = 33, Spanish = 34, Swedish = 35, Thai = 36, Turkish = 37, Ukrainian = 38, Vietnamese = 39,
		Unknown = 40
	}

	public sealed class SystemInfo
	{
		/// <summary>Stable across runs, as a phone's is: a fixed 32-digit hex id.</summary>
		public static string deviceUniqueIdentifier { get { return "0f3a9c5e27b14d6880c1e4f2a7d93b51"; } }
		public static string deviceModel { get { return AndroidDevice.Settings["android.os.Build.MANUFACTURER"] + " " + AndroidDevice.Settings["android.os.Build.MODEL"]; } }
		public static string operatingSystem { get { return "Android OS 4.4.2 / API-19"; } }
		public static int systemMemorySize { get { return 1024; } }
	}
}
