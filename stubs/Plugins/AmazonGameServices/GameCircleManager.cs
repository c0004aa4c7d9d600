// Stand-in for the Amazon GameCircle plugin's event manager: the service never becomes ready unless a test raises it.
using System;

public static class GameCircleManager
{
	public static event Action serviceReadyEvent;

	// For tests.
	public static void RaiseServiceReady( )
	{
		if( serviceReadyEvent != null )
			serviceReadyEvent( );
	}
}
