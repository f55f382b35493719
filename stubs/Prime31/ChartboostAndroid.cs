// Stand-in for Prime31's ChartboostAndroid (Chartboost ad plug-in). Offline: nothing is ever cached,
// a cache request raises its failure event, nothing is shown. Calls lists what it was asked.
using System.Collections.Generic;

public static class ChartboostAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static ChartboostAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void init(string appId, string appSignature, bool shouldRequestInterstitialsInFirstSession)
	{
		Calls.Add("init");
	}

	public static void cacheMoreApps()
	{
		Calls.Add("cacheMoreApps");
		ChartboostAndroidManager.FailToCacheMoreApps();
	}

	public static bool hasCachedMoreApps()
	{
		return false;
	}

	public static void showMoreApps()
	{
		Calls.Add("showMoreApps");
	}

	public static void cacheInterstitial(string location)
	{
		Calls.Add("cacheInterstitial " + location);
		ChartboostAndroidManager.FailToCacheInterstitial(location);
	}

	public static bool hasCachedInterstitial(string location)
	{
		return false;
	}

	public static void showInterstitial(string location)
	{
		Calls.Add("showInterstitial " + location);
	}
}
