// Stand-in for the OpenFeint social gaming SDK: calls are logged; no user logs in unless a test raises it.
using System;
using UnityEngine;

public static class OpenFeint
{
	public static event Action<string> OnUserLoggedIn;	// userId
	public static event Action<string> OnUserLoggedOut;	// userId

	public static void SetDashboardOrientation( ScreenOrientation orientation )
	{
		UnityEngine.Debug.Log( "OpenFeint.SetDashboardOrientation " + orientation );
	}

	// For tests.
	public static void RaiseUserLoggedIn( string userId )
	{
		if( OnUserLoggedIn != null )
			OnUserLoggedIn( userId );
	}

	public static void RaiseUserLoggedOut( string userId )
	{
		if( OnUserLoggedOut != null )
			OnUserLoggedOut( userId );
	}
}
