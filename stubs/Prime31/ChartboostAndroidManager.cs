// Stand-in for Prime31's ChartboostAndroidManager (Chartboost plug-in events). Only the failures are
// ever raised, since nothing can be cached offline.
using System;

public static class ChartboostAndroidManager
{
	public static event Action didFailToCacheMoreAppsEvent;
	public static event Action<string> didCacheInterstitialEvent;
	public static event Action<string> didFailToCacheInterstitialEvent;

	internal static void FailToCacheMoreApps()
	{
		if (didFailToCacheMoreAppsEvent != null) didFailToCacheMoreAppsEvent();
	}

	internal static void FailToCacheInterstitial(string location)
	{
		if (didFailToCacheInterstitialEvent != null) didFailToCacheInterstitialEvent(location);
	}
}
