// Stand-in for Amazon GameCircle's AGSAchievementsClient. Sends nothing; the progress updates are listed
// in AGSClient.Calls.
public static class AGSAchievementsClient
{
	public static void UpdateAchievementProgress(string achievementId, float progress)
	{
		AGSClient.Calls.Add("UpdateAchievementProgress " + achievementId + " " + progress);
	}
}
