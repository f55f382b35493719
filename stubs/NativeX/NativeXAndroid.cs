// Stand-in for the NativeX offer wall plug-in (Android side). Shows no offer wall and redeems nothing
// (NativeXAndroidManager stays silent). Calls lists what it was asked.
using System.Collections.Generic;

public static class NativeXAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static NativeXAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void init(int appId, string publisherUserId, string appName, string packageName)
	{
		Calls.Add("init");
	}

	public static void showOfferWall(bool showAsPopup)
	{
		Calls.Add("showOfferWall");
	}

	public static void redeemCurrency()
	{
		Calls.Add("redeemCurrency");
	}

	public static void actionTaken(int actionId)
	{
		Calls.Add("actionTaken " + actionId);
	}
}
