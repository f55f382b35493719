// Stand-in for the native alerts plug-in's event manager: the alert-button event, raised with the text
// of the button tapped (only through JALVANEXEtcetera.SimulateButtonClick).
using System;

public static class JALVANEXEtceteraManager
{
	public static event Action<string> alertButtonClickedEvent;

	internal static void ButtonClicked(string buttonText)
	{
		if (alertButtonClickedEvent != null) alertButtonClickedEvent(buttonText);
	}
}
