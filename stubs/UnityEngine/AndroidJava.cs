// Stand-in for UnityEngine.AndroidJavaObject and AndroidJavaClass (Unity 4 API): the Java side of
// the phone. Each call or field read goes to AndroidDevice (stand-in only), which records it and
// answers from AndroidDevice.Settings, keyed "java.class.Name.member".
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class AndroidJavaObject : IDisposable
	{
		internal readonly string m_className;

		internal AndroidJavaObject(string className, bool unused) { m_className = className; }

		public void Call(string methodName, params object[] args) { AndroidDevice.Answer(m_className, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Answer(m_className, methodName, args)); }
		public T CallStatic<T>(string methodName, params object[] args) { return AndroidDevice.As<T>(AndroidDevice.Answer(m_className, methodName, args)); }
		public T Get<T>(string fieldName) { return AndroidDevice.As<T>(AndroidDevice.Answer(m_className, fieldName, null)); }
		public T GetStatic<T>(string fieldName) { return AndroidDevice.As<T>(AndroidDevice.Answer(m_className, fieldName, null)); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className, false) { }
	}

	/// <summary>Stand-in only (no such class in Unity): the phone's Java side. A setting's value is the
	/// answer, or a Func&lt;object[], object&gt; computing it from the call's arguments; a call with no
	/// setting answers null (the default of a value type). Engine.Reset restores the defaults.</summary>
	public static class AndroidDevice
	{
		public const string PackageName = "com.quameren.lanbevo";
		public static readonly Dictionary<string, object> Settings = new Dictionary<string, object>();
		/// <summary>Every call made, as "java.class.Name.method(arg, ...)", and field read, as "java.class.Name.field".</summary>
		public static readonly List<string> Calls = new List<string>();

		static AndroidDevice() { Restore(); Engine.OnReset += Restore; }

		static void Restore()
		{
			Calls.Clear();
			Settings.Clear();
			Settings["com.unity3d.player.UnityPlayer.currentActivity"] = new AndroidJavaObject("android.app.Activity", false);
			Settings["android.app.Activity.getPackageName"] = PackageName;
			Settings["android.app.Activity.getPackageManager"] = new AndroidJavaObject("android.content.pm.PackageManager", false);
			Settings["android.content.pm.PackageManager.getPackageInfo"] = new AndroidJavaObject("android.content.pm.PackageInfo", false);
			Settings["android.content.pm.PackageInfo.packageName"] = PackageName;
			Settings["android.content.pm.PackageInfo.versionName"] = "1.0.0";
			Settings["android.content.pm.PackageInfo.versionCode"] = 1;
			Settings["android.os.Build.MANUFACTURER"] = "generic";
			Settings["android.os.Build.MODEL"] = "Android Phone";
			Settings["android.webkit.CookieSyncManager.createInstance"] = new AndroidJavaObject("android.webkit.CookieSyncManager", false);
			Settings["com.quameren.unity3d.JALVANEXFacade.instance"] = new AndroidJavaObject("com.quameren.unity3d.JALVANEXFacade", false);
			Settings["com.quameren.unity3d.JALVANEXFacade.GetAndroidID"] = "5e1b7c3a9d2f4086";
			Settings["com.quameren.unity3d.AmazonAds.instance"] = new AndroidJavaObject("com.quameren.unity3d.AmazonAds", false);
		}

		internal static T As<T>(object answer) { return answer == null ? default(T) : (T)answer; }

		internal static object Answer(string className, string member, object[] args)
		{
			Calls.Add(className + "." + member + (args == null ? string.Empty : "(" + string.Join(", ", args.Select(a => a == null ? "null" : a.ToString())) + ")"));
			object v;
			if (!Settings.TryGetValue(className + "." + member, out v)) return null;
			Func<object[], object> f = v as Func<object[], object>;
			return f != null ? f(args) : v;
		}
	}
}
