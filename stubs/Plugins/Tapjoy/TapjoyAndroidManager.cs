// Stand-in for the Tapjoy SDK's event manager: its events fire only when a test raises them.
using System;
using UnityEngine;

public class TapjoyAndroidManager : MonoBehaviour
{
	public static event Action<int> getUpdatePointsEvent;	// total points
	public static event Action<string> getUpdatePointsFailedEvent;
	public static event Action<string> getSpendPointsResponseEvent;	// points left
	public static event Action<string> getSpendPointsResponseFailedEvent;

	// For tests.
	public static void RaiseUpdatePoints( int totalPoints )
	{
		if( getUpdatePointsEvent != null )
			getUpdatePointsEvent( totalPoints );
	}

	public static void RaiseUpdatePointsFailed( string error )
	{
		if( getUpdatePointsFailedEvent != null )
			getUpdatePointsFailedEvent( error );
	}

	public static void RaiseSpendPointsResponse( string pointsLeft )
	{
		if( getSpendPointsResponseEvent != null )
			getSpendPointsResponseEvent( pointsLeft );
	}

	public static void RaiseSpendPointsResponseFailed( string error )
	{
		if( getSpendPointsResponseFailedEvent != null )
			getSpendPointsResponseFailedEvent( error );
	}
}
