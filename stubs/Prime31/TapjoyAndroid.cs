// Stand-in for Prime31's TapjoyAndroid (Tapjoy offer wall plug-in). Shows no offers and never reports
// points (TapjoyAndroidManager stays silent). Calls lists what it was asked.
using System.Collections.Generic;

public static class TapjoyAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static TapjoyAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void init(string appId, string secretKey)
	{
		Calls.Add("init");
	}

	public static void getTapPoints()
	{
		Calls.Add("getTapPoints");
	}

	public static void spendTapPoints(int points)
	{
		Calls.Add("spendTapPoints " + points);
	}

	public static void showOffers()
	{
		Calls.Add("showOffers");
	}

	public static void actionComplete(string actionId)
	{
		Calls.Add("actionComplete " + actionId);
	}
}
