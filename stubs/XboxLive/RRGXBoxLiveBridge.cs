// Stand-in for the Xbox Live bridge (console sign-in, leaderboards, cloud files). Never signs in by
// itself: only a test's SimulateSignIn/SimulateSignOut raise the sign-in events. No leaderboards are
// received; a cloud file read answers offline (null).
using System;
using UnityEngine;

public class RRGXBoxLiveBridge : AutoCreatedSingleton<RRGXBoxLiveBridge>
{
	public static event Action<string, string> OnSigninSuccess;
	public static event Action OnSignoutSuccess;
	public static event Action OnReceiveLeaderboards;

	public class LeaderboardInfo
	{
		public string name;
		public uint id;
	}

	public class LeaderBoardRow
	{
		public string gamerTag;
		public string[] scoresData;
		public uint rank;
	}

	public enum LeaderboardAggregation
	{
		Invalid
	}

	public LeaderboardInfo[] Leaderboards;

	public void CloudReadFileDictionary(string fileName, bool isGlobal, Action<object> onDone)
	{
		onDone(null);
	}

	/// <summary>Stand-in only: the player signs in with gamerTag and (hashed) xuid.</summary>
	public static void SimulateSignIn(string gamerTag, string xuid)
	{
		if (OnSigninSuccess != null) OnSigninSuccess(gamerTag, xuid);
	}

	/// <summary>Stand-in only: the player signs out.</summary>
	public static void SimulateSignOut()
	{
		if (OnSignoutSuccess != null) OnSignoutSuccess();
	}
}
