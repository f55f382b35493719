// Stand-in for the SuperSonic offer wall's completed-offers check. Offline: no completed offer is ever
// found, so the reward callback is never called. Calls lists what it was asked.
using System;
using System.Collections.Generic;

public static class SuperSonicOffersHelpers
{
	public static readonly List<string> Calls = new List<string>();

	static SuperSonicOffersHelpers()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void CheckCompletedOffers(string appKey, string userId, Action<int> onReward)
	{
		Calls.Add("CheckCompletedOffers");
	}
}
