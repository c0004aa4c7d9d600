// Stand-in for the Etcetera Android native-dialog plugin: an alert goes to the log and stays open in
// EtceteraAndroidManager until one of its buttons is pressed there; the review prompt is logged and never shown.
public static class EtceteraAndroid
{
	public static void askForReview( int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, string packageName )
	{
		UnityEngine.Debug.Log( "Etcetera: askForReview " + title );
	}

	public static void showAlert( string title, string message, string positiveButton )
	{
		EtceteraAndroidManager.Open( title, message, new string[] { positiveButton } );
	}

	public static void showAlert( string title, string message, string positiveButton, string negativeButton )
	{
		EtceteraAndroidManager.Open( title, message, new string[] { positiveButton, negativeButton } );
	}
}
