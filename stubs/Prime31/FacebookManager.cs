// Stand-in for Prime31's FacebookManager (Facebook plug-in): the static events the native side raises.
// No Facebook here: a login, reauthorisation or dialog always ends in its failure event.
using System;

public static class FacebookManager
{
	public static event Action sessionOpenedEvent;
	public static event Action<P31Error> loginFailedEvent;
	public static event Action reauthorizationSucceededEvent;
	public static event Action<P31Error> reauthorizationFailedEvent;
	public static event Action<string> dialogCompletedWithUrlEvent;
	public static event Action<P31Error> dialogFailedEvent;

	internal static void LoginFailed(string message)
	{
		if (loginFailedEvent != null) loginFailedEvent(new P31Error(message));
	}

	internal static void ReauthorizationFailed(string message)
	{
		if (reauthorizationFailedEvent != null) reauthorizationFailedEvent(new P31Error(message));
	}

	internal static void DialogFailed(string message)
	{
		if (dialogFailedEvent != null) dialogFailedEvent(new P31Error(message));
	}
}
