// Stand-in for the AppLovin ad plug-in. Never shows an ad: nothing is ever preloaded, and no Unity
// message (onAppLovinEventReceived) is ever sent to the listener. Calls lists what it was asked.
using System.Collections.Generic;

public static class AppLovin
{
	public static readonly List<string> Calls = new List<string>();

	static AppLovin()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void SetUnityAdListener(string gameObjectName)
	{
		Calls.Add("SetUnityAdListener " + gameObjectName);
	}

	public static void SetSdkKey(string sdkKey)
	{
		Calls.Add("SetSdkKey");
	}

	public static void InitializeSdk()
	{
		Calls.Add("InitializeSdk");
	}

	public static void ShowAd(float x, float y)
	{
		Calls.Add("ShowAd");
	}

	public static void HideAd()
	{
		Calls.Add("HideAd");
	}

	public static void PreloadInterstitial()
	{
		Calls.Add("PreloadInterstitial");
	}

	public static bool HasPreloadedInterstitial()
	{
		return false;
	}

	public static void ShowInterstitial()
	{
		Calls.Add("ShowInterstitial");
	}
}
