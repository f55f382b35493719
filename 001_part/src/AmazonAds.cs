/*
 * Forwards banner-ad calls to an Android Java plugin object fetched once in the static
 * constructor; on any other platform each method returns without doing anything.
 */
using UnityEngine;

public class AmazonAds
{
	public enum eAdSize
	{
		Ad_300x50,
		Ad_320x50,
		Ad_300x250,
		Ad_600x90,
		Ad_728x90,
		Ad_1024x50,
		Auto
	}

	
	/// <summary>
	/// Stays null off Android, so every method checks the platform before calling it.
	/// </summary>
	static private AndroidJavaObject _plugin;

	static AmazonAds()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		using ( var pluginClass = new AndroidJavaClass( "com.quameren.unity3d.AmazonAds" ) )
			_plugin = pluginClass.CallStatic<AndroidJavaObject>( "instance" );
	}

	
	public static void	initialize(string appId, bool bDebug)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		_plugin.Call( "Init", appId, bDebug);
	}

	
	public static void	showBanner(eAdSize adsize = eAdSize.Ad_320x50)
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		// The enum member's name, such as "Ad_320x50", is passed as the size string.
		_plugin.Call( "ShowBanner", true, adsize.ToString());
	}

	
	public static void	hideBanner()
	{
		if (Application.platform != RuntimePlatform.Android)
			return;

		// Hiding reuses ShowBanner with false and an empty size argument.
		_plugin.Call( "ShowBanner", false, string.Empty);
	}
}
