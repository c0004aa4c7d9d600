// Stand-in for the Mobclix Android plugin's event manager: the events exist; only a test's Raise call fires them.
using System;

public static class MobclixAndroidManager
{
	public static event Action adDidLoadEvent;
	public static event Action openAllocationLoadedEvent;
	public static event Action<string> adDidFailEvent;

	public static void RaiseAdDidLoad()
	{
		if ( adDidLoadEvent != null )
			adDidLoadEvent();
	}

	public static void RaiseOpenAllocationLoaded()
	{
		if ( openAllocationLoadedEvent != null )
			openAllocationLoadedEvent();
	}

	public static void RaiseAdDidFail( string error )
	{
		if ( adDidFailEvent != null )
			adDidFailEvent( error );
	}
}
