// Stand-in for the Amazon GameCircle leaderboards client: requests are logged; no board comes back unless a test raises it.
using System;
using System.Collections.Generic;

public static class AGSLeaderboardsClient
{
	public static event Action<List<AGSLeaderboard>> RequestLeaderboardsSucceededEvent;
	public static event Action<string> RequestLeaderboardsFailedEvent;

	public static void RequestLeaderboards( )
	{
		UnityEngine.Debug.Log( "AGSLeaderboardsClient.RequestLeaderboards" );
	}

	// For tests.
	public static void RaiseRequestLeaderboardsSucceeded( List<AGSLeaderboard> leaderboards )
	{
		if( RequestLeaderboardsSucceededEvent != null )
			RequestLeaderboardsSucceededEvent( leaderboards );
	}

	public static void RaiseRequestLeaderboardsFailed( string error )
	{
		if( RequestLeaderboardsFailedEvent != null )
			RequestLeaderboardsFailedEvent( error );
	}
}
