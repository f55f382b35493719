// Stand-in for the AdColony video ad plug-in. Never shows a video and never rewards: no video is ever
// available and OnV4VCResult is never raised. Calls lists what it was asked.
using System;
using System.Collections.Generic;

public static class AdColony
{
	public static readonly List<string> Calls = new List<string>();

	public static event Action<bool, string, int> OnV4VCResult;

	static AdColony()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void Configure(string appVersion, string appId, string zoneId)
	{
		Calls.Add("Configure");
	}

	public static bool IsV4VCAvailable()
	{
		return false;
	}

	public static void OfferV4VC(bool showPopup)
	{
		Calls.Add("OfferV4VC");
	}
}
