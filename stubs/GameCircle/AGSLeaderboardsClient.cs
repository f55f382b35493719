// Stand-in for Amazon GameCircle's AGSLeaderboardsClient, AGSLeaderboard and AGSScore. Answers arrive
// through GameCircleManager. A request for the leaderboards fails unless the service is ready and a test
// put boards in SimulatedLeaderboards; a score submit fails unless the service is ready, else it enters the
// local player's best into the board of that id, ranked by score. Nothing is shown.
using System;
using System.Collections.Generic;
using System.Linq;

public static class AGSLeaderboardsClient
{
	/// <summary>Stand-in only: the boards a leaderboards request returns (null: the request fails).</summary>
	public static List<AGSLeaderboard> SimulatedLeaderboards;

	public static event Action<string> SubmitScoreSucceededEvent;
	public static event Action<string, string> SubmitScoreFailedEvent;
	public static event Action<List<AGSLeaderboard>> RequestLeaderboardsSucceededEvent;
	public static event Action<string> RequestLeaderboardsFailedEvent;

	static AGSLeaderboardsClient()
	{
		UnityEngine.Engine.OnReset += () => SimulatedLeaderboards = null;
	}

	public static void SubmitScore(string leaderboardId, long score)
	{
		AGSClient.Calls.Add("SubmitScore " + leaderboardId + " " + score);
		bool ready = AGSClient.IsServiceReady();
		AGSLeaderboard board = ready && SimulatedLeaderboards != null ? SimulatedLeaderboards.Find(b => b.id == leaderboardId) : null;
		if (board != null)
		{
			AGSScore mine = board.scores.Find(s => s.playerAlias == AGSPlayerClient.s_alias);
			if (mine == null) board.scores.Add(mine = new AGSScore { playerAlias = AGSPlayerClient.s_alias, scoreValue = score });
			mine.scoreValue = Math.Max(mine.scoreValue, score);
			board.scores = board.scores.OrderByDescending(s => s.scoreValue).ToList();
			for (int i = 0; i < board.scores.Count; i++) board.scores[i].rank = i + 1;
		}
		GameCircleManager.Answer(() =>
		{
			if (ready && SubmitScoreSucceededEvent != null) SubmitScoreSucceededEvent(leaderboardId);
			if (!ready && SubmitScoreFailedEvent != null) SubmitScoreFailedEvent(leaderboardId, "service not ready");
		});
	}

	public static void RequestLeaderboards()
	{
		AGSClient.Calls.Add("RequestLeaderboards");
		List<AGSLeaderboard> boards = AGSClient.IsServiceReady() ? SimulatedLeaderboards : null;
		GameCircleManager.Answer(() =>
		{
			if (boards != null && RequestLeaderboardsSucceededEvent != null) RequestLeaderboardsSucceededEvent(new List<AGSLeaderboard>(boards));
			if (boards == null && RequestLeaderboardsFailedEvent != null) RequestLeaderboardsFailedEvent("offline");
		});
	}

	public static void ShowLeaderboardsOverlay()
	{
		AGSClient.Calls.Add("ShowLeaderboardsOverlay");
	}
}

public class AGSLeaderboard
{
	public string id;
	public string name;
	public List<AGSScore> scores = new List<AGSScore>();
}

public class AGSScore
{
	public long scoreValue;
	public string playerAlias;
	public int rank;
}
