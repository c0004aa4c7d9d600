// Stand-in for the Amazon GameCircle leaderboards client: requests are logged; no board comes back.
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
}
