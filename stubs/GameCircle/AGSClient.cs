// Stand-in for Amazon GameCircle's AGSClient. Never signs in by itself: the service is not ready until a
// test calls SimulateSignIn. Calls lists what it was asked.
using System;
using System.Collections.Generic;

public static class AGSClient
{
	public static readonly List<string> Calls = new List<string>();

	public static event Action ServiceReadyEvent;

	static bool s_ready;

	static AGSClient()
	{
		UnityEngine.Engine.OnReset += () => { Calls.Clear(); s_ready = false; AGSPlayerClient.s_alias = null; };
	}

	public static void Init(bool supportsLeaderboards, bool supportsAchievements, bool supportsWhispersync)
	{
		Calls.Add("Init");
	}

	public static bool IsServiceReady()
	{
		return s_ready;
	}

	/// <summary>Stand-in only: signs the player in as alias; the service is ready and ServiceReadyEvent is raised.</summary>
	public static void SimulateSignIn(string alias)
	{
		s_ready = true;
		AGSPlayerClient.s_alias = alias;
		if (ServiceReadyEvent != null) ServiceReadyEvent();
	}
}
