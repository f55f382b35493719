// Stand-in for the native alerts and local notifications plug-in (an Etcetera-style wrapper). Shows
// nothing: an alert stays open until a test answers it with SimulateButtonClick, which raises
// JALVANEXEtceteraManager.alertButtonClickedEvent with that button's text. Notifications are not kept.
// Clearing the notifications registers the default ones again (m_RegisterDefaultNotifications).
using System;
using System.Collections.Generic;

public class JALVANEXEtcetera : AutoCreatedSingleton<JALVANEXEtcetera>
{
	public class Alert
	{
		public string title;
		public string[] buttons;
	}

	public static Action m_RegisterDefaultNotifications;

	/// <summary>The alerts shown and not answered yet; the last one is on top.</summary>
	public readonly List<Alert> m_openAlerts = new List<Alert>();

	public void ShowAlertWithTitleMessageOneButton(string title, string message, string button)
	{
		ShowAlert(title, message, button);
	}

	public void ShowAlertWithTitleMessageAndTwoButtons(string title, string message, string button1, string button2)
	{
		ShowAlert(title, message, button1, button2);
	}

	void ShowAlert(string title, string message, params string[] buttons)
	{
		Alert alert = new Alert();
		alert.title = title;
		alert.buttons = buttons;
		m_openAlerts.Add(alert);
	}

	public void ScheduleNotification(int secondsFromNow, string title, string subtitle, string tickerText, string extraData = "")
	{
	}

	public void ClearNotifications()
	{
		if (m_RegisterDefaultNotifications != null)
		{
			m_RegisterDefaultNotifications();
		}
	}

	/// <summary>Stand-in only: the player taps button buttonIndex of the alert on top.</summary>
	public void SimulateButtonClick(int buttonIndex)
	{
		Alert alert = m_openAlerts[m_openAlerts.Count - 1];
		m_openAlerts.RemoveAt(m_openAlerts.Count - 1);
		JALVANEXEtceteraManager.ButtonClicked(alert.buttons[buttonIndex]);
	}
}
