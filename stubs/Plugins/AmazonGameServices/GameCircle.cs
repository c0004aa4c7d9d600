// Stand-in for the Amazon GameCircle plugin's calls: logged; no sign-in happens and no overlay shows.
public static class GameCircle
{
	// The four switches choose the GameCircle features and options; here they are only logged.
	public static void init( bool option0, bool option1, bool option2, bool option3 )
	{
		UnityEngine.Debug.Log( "GameCircle.init " + option0 + " " + option1 + " " + option2 + " " + option3 );
	}

	public static void showLeaderboardsOverlay( )
	{
		UnityEngine.Debug.Log( "GameCircle.showLeaderboardsOverlay" );
	}
}
