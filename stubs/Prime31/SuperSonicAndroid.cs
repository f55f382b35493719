// Stand-in for Prime31's SuperSonicAndroid (SuperSonic offer wall plug-in). Shows nothing; Calls lists
// what it was asked.
using System.Collections.Generic;

public static class SuperSonicAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static SuperSonicAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void showOfferWall(string appKey, string userId)
	{
		Calls.Add("showOfferWall");
	}
}
