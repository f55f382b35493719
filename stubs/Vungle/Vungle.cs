// Stand-in for the Vungle video ad plug-in. Never shows a video and never rewards: no advert is ever
// available and its events are never raised. Calls lists what it was asked.
using System;
using System.Collections.Generic;

public static class Vungle
{
	public static readonly List<string> Calls = new List<string>();

	public static event Action<double, double> onAdViewedEvent;
	public static event Action onAdEndedEvent;

	static Vungle()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void init(string androidAppId, string iosAppId)
	{
		Calls.Add("init");
	}

	public static bool isAdvertAvailable()
	{
		return false;
	}

	public static void displayAdvert(bool showCloseButtonOnIOS)
	{
		Calls.Add("displayAdvert");
	}

	public static void displayIncentivizedAdvert(bool showCloseButton, string user)
	{
		Calls.Add("displayIncentivizedAdvert");
	}
}
