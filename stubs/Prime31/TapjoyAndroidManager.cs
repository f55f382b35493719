// Stand-in for Prime31's TapjoyAndroidManager (Tapjoy plug-in events). With no Tapjoy service these
// are never raised.
using System;

public static class TapjoyAndroidManager
{
	public static event Action<int> getUpdatePointsEvent;
	public static event Action<string> getSpendPointsResponseEvent;
}
