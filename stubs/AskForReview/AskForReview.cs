// Stand-in for the rate-the-app prompt plug-in. Shows nothing; AskCount counts the prompts asked for.
public static class AskForReview
{
	public static int AskCount;

	static AskForReview()
	{
		UnityEngine.Engine.OnReset += () => AskCount = 0;
	}

	public static void Ask()
	{
		AskCount++;
	}
}
