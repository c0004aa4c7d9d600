// Stand-in for the Etcetera Android native-dialog plugin: the review prompt is logged and never shown.
public static class EtceteraAndroid
{
	public static void askForReview( int launchesUntilPrompt, int hoursUntilFirstPrompt, int hoursBetweenPrompts, string title, string message, string packageName )
	{
		UnityEngine.Debug.Log( "Etcetera: askForReview " + title );
	}
}
