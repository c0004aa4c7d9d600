// Stand-in for the Facebook Android plugin's calls: there is no sign-in service here, so no session is ever
// valid, and a login or a post is answered as failed on the next frame through FacebookAndroidManager's events.
public static class FacebookAndroid
{
	public static void init( string appId )
	{
		UnityEngine.Debug.Log( "Facebook: init " + appId );
	}

	public static bool isSessionValid( )
	{
		return false;
	}

	public static void loginWithRequestedPermissions( string[] permissions )
	{
		UnityEngine.Debug.Log( "Facebook: login asking for " + string.Join( ", ", permissions ) );
		PluginAnswer.Later( ( ) => FacebookAndroidManager.Failed( false, "no sign-in service" ) );
	}

	public static void postMessageWithLinkAndLinkToImage( string message, string link, string linkName, string linkToImage, string caption )
	{
		UnityEngine.Debug.Log( "Facebook: post \"" + message + "\" with " + linkName + " " + link );
		PluginAnswer.Later( ( ) => FacebookAndroidManager.Failed( true, "not signed in" ) );
	}
}
