using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The project's logger; it hides UnityEngine.Debug. Messages without a channel pass straight to
/// Unity's log. A message on a channel passes, prefixed with "[channel] ", only while that channel
/// is enabled with EnableChannel; otherwise it is dropped.
/// </summary>
public static class Debug
{
	private static HashSet<string> s_enabledChannels = new HashSet<string>();

	public static void EnableChannel(string channel, bool bEnable)
	{
		if (bEnable)
		{
			s_enabledChannels.Add(channel);
		}
		else
		{
			s_enabledChannels.Remove(channel);
		}
	}

	public static void Log(object message)
	{
		UnityEngine.Debug.Log(message);
	}

	public static void Log(object message, string channel)
	{
		if (s_enabledChannels.Contains(channel))
		{
			UnityEngine.Debug.Log("[" + channel + "] " + message);
		}
	}

	public static void LogWarning(object message)
	{
		UnityEngine.Debug.LogWarning(message);
	}

	public static void LogWarning(object message, string channel)
	{
		if (s_enabledChannels.Contains(channel))
		{
			UnityEngine.Debug.LogWarning("[" + channel + "] " + message);
		}
	}

	public static void LogWarning(object message, UnityEngine.Object context)
	{
		UnityEngine.Debug.LogWarning(message, context);
	}

	public static void LogError(object message)
	{
		UnityEngine.Debug.LogError(message);
	}

	public static void DrawLine(Vector3 start, Vector3 end, Color color)
	{
		UnityEngine.Debug.DrawLine(start, end, color);
	}
}
