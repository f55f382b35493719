// Stand-in for Prime31's FacebookAndroid (Facebook plug-in, Android side). Never signs in: the session
// is never valid, dialogs and reauthorisation fail. Calls lists what it was asked.
using System.Collections.Generic;

public static class FacebookAndroid
{
	public static readonly List<string> Calls = new List<string>();

	static FacebookAndroid()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void init(bool printDebug)
	{
		Calls.Add("init");
	}

	public static string getAccessToken()
	{
		return string.Empty;
	}

	public static bool isSessionValid()
	{
		return false;
	}

	public static void logout()
	{
		Calls.Add("logout");
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Calls.Add("showDialog " + dialogType);
		FacebookManager.DialogFailed("not logged in");
	}

	public static List<object> getSessionPermissions()
	{
		return new List<object>();
	}

	public static void reauthorizeWithPublishPermissions(string[] permissions, FacebookSessionDefaultAudience audience)
	{
		Calls.Add("reauthorizeWithPublishPermissions " + string.Join(",", permissions));
		FacebookManager.ReauthorizationFailed("not logged in");
	}
}
