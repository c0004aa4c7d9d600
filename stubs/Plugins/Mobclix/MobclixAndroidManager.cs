// Stand-in for the Mobclix Android plugin's event manager: the events exist; no ad loads, so nothing fires them.
using System;

public static class MobclixAndroidManager
{
	public static event Action adDidLoadEvent;
	public static event Action openAllocationLoadedEvent;
	public static event Action<string> adDidFailEvent;
}
