/*
 * Static helpers for build identity, device identity and small Android queries. The bundle ID and
 * version are cached in static fields: in the editor they come from PlayerPrefs, and on the device
 * GetPackageInfo fills both at once through JNI. Version checks and QA detection both use that
 * cached version. The class also builds a device ID from a chain of fallbacks and offers a
 * time-throttled garbage collection.
 */
using UnityEngine;
using System;
using System.Net.NetworkInformation;

public class JALVANEXMiscTools
{
    private static string ms_bundleID;
    private static string ms_verString = string.Empty;
    private static AndroidJavaObject m_jalvanexFacade;

    /// <summary>
    /// Returns the text between the last '/' and the last '.', e.g. "ui/icons/star.png" gives
    /// "star".
    /// </summary>
    public static string FNExtractBaseName( string path )
    {
        int lastSlashIdx = path.LastIndexOf( '/' ) + 1;
        
        if( lastSlashIdx < 0 )
        {
            lastSlashIdx = 0;
        }

        return( path.Substring( lastSlashIdx, path.LastIndexOf( '.' ) - lastSlashIdx ) );
    }

    public static string StringFormat(string baseStr, params object[] args)
    {
		return string.Format(baseStr, args);
    }

    public static void SetVersionString(string inver)
    {
        ms_verString = inver;
    }

    public static bool IsQABuild()
    {
        return GetBundleVersion().Contains("QA");
    }

    public static string GetBundleIdentifier()
    {
        if (ms_bundleID != null && ms_bundleID.Length > 0)
            return ms_bundleID;

        if (Application.isEditor)
        {
            ms_bundleID = PlayerPrefs.GetString("__JALVANEXCrossPlat_bundle", "Editor");
            return ms_bundleID;
        }
        else
            GetPackageInfo();
        
        return ms_bundleID;
    }

    /// <summary>
    /// SetVersionString, when used earlier, takes priority over both sources. The editor value
    /// always gets "_QA" appended unless it already contains "QA", so IsQABuild is true in the
    /// editor.
    /// </summary>
    public static string GetBundleVersion()
    {
        if (ms_verString != null && ms_verString.Length > 0)
            return ms_verString;
        if (Application.isEditor)
        {
            ms_verString = PlayerPrefs.GetString("__JALVANEXCrossPlat_ver", "EditorVersion");
            if (!ms_verString.Contains("QA"))
                ms_verString += "_QA";
        }
        else
            GetPackageInfo();

        return ms_verString;
    }
    
    /// <summary>
    /// Returns true only when inVer is higher at the first differing component, after dropping
    /// "_QA" from the bundle version. With base "1.2.3", "1.10" gives true because 10 &gt; 2. "1.2"
    /// gives false because the shared parts match. Non-numeric parts compare as 0.
    /// </summary>
    public static bool CompareVersions(string inVer)
    {
        string[] compVer = inVer.Split('.');
        string baseVer = GetBundleVersion();
		if(baseVer.Contains("_QA"))
			baseVer=baseVer.Remove(baseVer.IndexOf("_QA"));
        string[] baseVerParts = baseVer.Split('.');
        for(int i = 0; i < baseVerParts.Length && i < compVer.Length; ++i)
        {
            if(compVer[i] != baseVerParts[i])
            {
                int igreater;
                int.TryParse(compVer[i], out igreater);
                int icompare;
                int.TryParse(baseVerParts[i], out icompare);
                return igreater > icompare ? true : false;
            }
        }
        return false;
    }

	/// <summary>
	/// Tries the Android ID first, then Unity's device identifier, then a generated ID stored in
	/// preferences. The Android ID is rejected when empty or equal to one fixed value, and the
	/// device identifier is rejected when empty or "0".
	/// </summary>
	public static string GetUniqueID()
	 {
		string result = GetAndroidID();
		
		if(result == null || result.Length == 0 || result == "9774d56d682e549c")
		  {
			result = SystemInfo.deviceUniqueIdentifier;
			if(result == null || result.Length == 0 || result == "0")
              result = GetInternalID();
		  }
		return result;
	 }
	
     private static string GetInternalID()
      {
         string gen = PlayerPrefs.GetString("__intID", string.Empty);
         if(gen.Length == 0)
          {
           // The ID is the hash of the current time followed by a random int, joined as text. It
           // is generated once and reused from then on.
           gen = DateTime.Now.GetHashCode().ToString() + UnityEngine.Random.Range(int.MinValue, int.MaxValue);
           PlayerPrefs.SetString("__intID", gen);
          }
         return gen;
      }
	
	
    #region native plugin calls
    static void GetPackageInfo()
    {
        AndroidJavaClass jniUnityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jcontext = jniUnityActivity.GetStatic<AndroidJavaObject>("currentActivity");

        string packageName = jcontext.Call<string>("getPackageName");
        AndroidJavaObject packageManager = jcontext.Call<AndroidJavaObject>("getPackageManager");
        AndroidJavaObject packageInfo = packageManager.Call<AndroidJavaObject>("getPackageInfo", packageName, 0);
        ms_verString = packageInfo.Get<string>("versionName");
        ms_bundleID = packageInfo.Get<string>("packageName");
    }

	/// <summary>
	/// The facade object is fetched once and kept in a static field for later calls.
	/// </summary>
	static string GetAndroidID()
	 {
		if(m_jalvanexFacade == null)
		 {
			using(AndroidJavaClass jniFacadeClass = new AndroidJavaClass("com.quameren.unity3d.JALVANEXFacade"))
				m_jalvanexFacade = jniFacadeClass.CallStatic<AndroidJavaObject>("instance");
		 }
		return m_jalvanexFacade.Call<string>("GetAndroidID");
	 }

    public static void SetImmersiveMode()
    {
    }
	
	public static void StartupCookieSyncManager()
	 {
	 
		if(Application.isEditor)
			return;
		AndroidJavaClass jniUnityActivity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject jcontext = jniUnityActivity.GetStatic<AndroidJavaObject>("currentActivity");

		AndroidJavaClass jniCookieMgr = new AndroidJavaClass("android.webkit.CookieSyncManager");
		jniCookieMgr.CallStatic<AndroidJavaObject>("createInstance", jcontext);
	 }

    public static string GetManufacturer()
    {
        if (Application.isEditor)
            return "Editor";

        AndroidJavaClass hwId = new AndroidJavaClass("android.os.Build");
        return hwId.GetStatic<string>("MANUFACTURER");
    }

    /// <summary>
    /// Returns the first adapter address whose text is not empty, or null if there is none. Unlike
    /// the other helpers, it is an instance method.
    /// </summary>
    public String GetMacAddress()
    {
        string macAddresses = string.Empty;

        NetworkInterface[] nics = NetworkInterface.GetAllNetworkInterfaces();
        foreach (NetworkInterface adapter in nics)
        {
            PhysicalAddress address = adapter.GetPhysicalAddress();
            if (address.ToString() != string.Empty)
                return address.ToString();
        }
        return null;
    }

    public static void LockCursorIfFullscreen(bool isFullscreen)
    {
    }

	/// <summary>
	/// Starting at float.MinValue makes the first ManualGC call collect for any finite regularity.
	/// </summary>
	static float timeSinceLastGC = float.MinValue;
	/// <summary>
	/// Collects only when more than `regularity` seconds of real time have passed since the last
	/// collection, e.g. with 10, calls at 3 s and 8 s after a collection do nothing.
	/// </summary>
	public static void ManualGC(float regularity)
	 {
		if(Time.realtimeSinceStartup-timeSinceLastGC > regularity)
		  {
			System.GC.Collect();
			timeSinceLastGC = Time.realtimeSinceStartup;
		  }
	 }
	 
	public static bool IsOnTheInternet()
	 {
		return Application.internetReachability != NetworkReachability.NotReachable;
	 }
    #endregion
}
