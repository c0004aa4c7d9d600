using UnityEngine;

/// <summary>
/// Alert dialogs through the native alert plugin. The pressed button's text comes back through
/// JALVANEXEtceteraManager.alertButtonClickedEvent.
/// </summary>
public class JALVANEXEtcetera : AutoCreatedSingleton<JALVANEXEtcetera>
{
	void Awake()
	{
		EtceteraAndroidManager.alertButtonClickedEvent += JALVANEXEtceteraManager.alertButtonClicked;
	}

	void OnDestroy()
	{
		EtceteraAndroidManager.alertButtonClickedEvent -= JALVANEXEtceteraManager.alertButtonClicked;
	}

	public void ShowAlertWithTitleMessageOneButton(string title, string message, string button)
	{
		EtceteraAndroid.showAlert(title, message, button);
	}

	public void ShowAlertWithTitleMessageAndTwoButtons(string title, string message, string button1, string button2)
	{
		EtceteraAndroid.showAlert(title, message, button1, button2);
	}
}
