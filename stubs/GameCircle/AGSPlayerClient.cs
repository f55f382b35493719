// Stand-in for Amazon GameCircle's AGSPlayerClient and AGSPlayer. The local player is known only once a
// test signed in (AGSClient.SimulateSignIn); until then a request gets no answer.
using System;

public static class AGSPlayerClient
{
	public static event Action<AGSPlayer> PlayerReceivedEvent;

	internal static string s_alias;

	public static void RequestLocalPlayer()
	{
		AGSClient.Calls.Add("RequestLocalPlayer");
		if (!AGSClient.IsServiceReady())
		{
			return;
		}
		AGSPlayer player = new AGSPlayer();
		player.alias = s_alias;
		GameCircleManager.Answer(() => { if (PlayerReceivedEvent != null) PlayerReceivedEvent(player); });
	}
}

public class AGSPlayer
{
	public string alias;
}
