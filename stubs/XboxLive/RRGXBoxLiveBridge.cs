// Stand-in for the Xbox Live bridge (console sign-in, leaderboards, cloud files). Never signs in: no
// sign-in event is raised. No leaderboards are received; a cloud file read answers offline (null).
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
}
