// Stand-in for Prime31's FacebookCombo (Facebook plug-in, cross-platform calls). A login always fails
// (loginFailedEvent), a dialog always fails (dialogFailedEvent). Calls lists what it was asked.
using System.Collections.Generic;

public static class FacebookCombo
{
	public static readonly List<string> Calls = new List<string>();

	static FacebookCombo()
	{
		UnityEngine.Engine.OnReset += Calls.Clear;
	}

	public static void loginWithReadPermissions(string[] permissions)
	{
		Calls.Add("loginWithReadPermissions " + string.Join(",", permissions));
		FacebookManager.LoginFailed("no Facebook account on this device");
	}

	public static void showDialog(string dialogType, Dictionary<string, string> parameters)
	{
		Calls.Add("showDialog " + dialogType);
		FacebookManager.DialogFailed("not logged in");
	}
}
