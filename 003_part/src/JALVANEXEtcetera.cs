using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Alert dialogs. There is no native dialog here: an alert's title, message and buttons go to the
/// log and the alert stays open until the player presses one of its buttons with Answer. Alerts
/// stack as native ones do; the newest is on top and is answered first. The answer goes out
/// through JALVANEXEtceteraManager.alertButtonClickedEvent with the button's text.
/// </summary>
public class JALVANEXEtcetera : AutoCreatedSingleton<JALVANEXEtcetera>
{
	// The button texts of each open alert, the newest last.
	private List<string[]> m_openAlerts = new List<string[]>();

	/// <summary>
	/// The buttons of the alert on top, or null when no alert is open.
	/// </summary>
	public string[] OpenAlertButtons
	{
		get { return m_openAlerts.Count > 0 ? m_openAlerts[m_openAlerts.Count - 1] : null; }
	}

	public void ShowAlertWithTitleMessageOneButton(string title, string message, string button)
	{
		ShowAlert(title, message, new string[] { button });
	}

	public void ShowAlertWithTitleMessageAndTwoButtons(string title, string message, string button1, string button2)
	{
		ShowAlert(title, message, new string[] { button1, button2 });
	}

	/// <summary>
	/// Presses the button with this text on the alert on top: the alert closes and the text is sent
	/// to alertButtonClickedEvent. False, and nothing happens, when that alert has no such button.
	/// </summary>
	public bool Answer(string button)
	{
		string[] buttons = OpenAlertButtons;
		if (buttons == null || Array.IndexOf(buttons, button) < 0)
		{
			Debug.LogWarning("Alert: no open alert has the button \"" + button + "\"");
			return false;
		}
		m_openAlerts.RemoveAt(m_openAlerts.Count - 1);
		Debug.Log("Alert: pressed [" + button + "]");
		JALVANEXEtceteraManager.alertButtonClicked(button);
		return true;
	}

	private void ShowAlert(string title, string message, string[] buttons)
	{
		m_openAlerts.Add(buttons);
		Debug.Log("Alert: " + title + (string.IsNullOrEmpty(message) ? "" : " / " + message) + " [" + string.Join("] [", buttons) + "]");
	}
}
