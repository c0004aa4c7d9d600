using System;

/// <summary>
/// Relays the answers of native dialogs to static events, so listeners need no reference to the
/// dialog.
/// </summary>
public static class JALVANEXEtceteraManager
{
	public static event Action<string> alertButtonClickedEvent;	// the pressed button's text

	public static void alertButtonClicked(string button)
	{
		if (alertButtonClickedEvent != null)
		{
			alertButtonClickedEvent(button);
		}
	}
}
