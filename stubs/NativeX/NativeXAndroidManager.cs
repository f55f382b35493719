// Stand-in for the NativeX plug-in's event manager. With no NativeX service nothing is ever redeemed,
// so the event is never raised.
using System;
using System.Collections.Generic;

public static class NativeXAndroidManager
{
	public static event Action<List<NativeXBalance>> onRedeemEvent;
}
