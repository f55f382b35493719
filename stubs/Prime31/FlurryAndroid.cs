// Stand-in for Prime31's FlurryAndroid (Flurry analytics plug-in). Sends nothing; Calls lists what it
// was asked, e.g. "logEvent Game.Retry {level=3}" or "onStartSession".
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// The isTimed flag is ignored, while Flurry times such an event until endTimedEvent.
/// </summary>
public static class FlurryAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static FlurryAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void onStartSession(string apiKey, bool enableLogging, bool testMode)
	{
		Calls.Add("onStartSession");
	}

	public static void onEndSession()
	{
		Calls.Add("onEndSession");
	}

	public static void setLogEnabled(bool enabled)
	{
		Calls.Add("setLogEnabled " + enabled);
	}

	public static void logEvent(string eventName, bool isTimed)
	{
		Calls.Add("logEvent " + eventName);
	}

	public static void logEvent(string eventName, Dictionary<string, string> parameters, bool isTimed)
	{
		string text = parameters == null ? "" : string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value));
		Calls.Add("logEvent " + eventName + " {" + text + "}");
	}

	public static void endTimedEvent(string eventName)
	{
		Calls.Add("endTimedEvent " + eventName);
	}
}
