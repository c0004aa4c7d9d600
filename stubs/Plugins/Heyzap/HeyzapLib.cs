// Stand-in for the Heyzap social plugin: calls are logged; no check-in is posted and no leaderboard shows.
public static class HeyzapLib
{
	public static void checkin()
	{
		UnityEngine.Debug.Log( "Heyzap: checkin" );
	}

	public static void checkin( string message )
	{
		UnityEngine.Debug.Log( "Heyzap: checkin " + message );
	}

	public static void showLeaderboards()
	{
		UnityEngine.Debug.Log( "Heyzap: showLeaderboards" );
	}
}
