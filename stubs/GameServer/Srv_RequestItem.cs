// Stand-in for the game server's item-roll request. Offline: every request is answered at once with
// null, the failure answer. Levels lists the player levels asked for.
using System;
using System.Collections.Generic;

public static class Srv_RequestItem
{
	public static readonly List<int> Levels = new List<int>();

	static Srv_RequestItem()
	{
		UnityEngine.Engine.OnReset += Levels.Clear;
	}

	public static void Send(int playerLevel, Action<Dictionary<string, object>> onDone)
	{
		Levels.Add(playerLevel);
		onDone(null);
	}
}
