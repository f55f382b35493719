// Stand-in for UnityEngine.SystemInfo (Unity 4 API): the phone's description. The model comes from
// the Android device stand-in (AndroidDevice.Settings).
namespace UnityEngine
{
	public sealed class SystemInfo
	{
		/// <summary>Stable across runs, as a phone's is: a fixed 32-digit hex id.</summary>
		public static string deviceUniqueIdentifier { get { return "0f3a9c5e27b14d6880c1e4f2a7d93b51"; } }
		public static string deviceModel { get { return AndroidDevice.Settings["android.os.Build.MANUFACTURER"] + " " + AndroidDevice.Settings["android.os.Build.MODEL"]; } }
	}
}
