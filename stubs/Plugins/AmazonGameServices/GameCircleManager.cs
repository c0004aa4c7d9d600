// Stand-in for the Amazon GameCircle plugin's event manager: the service never becomes ready.
using System;

public static class GameCircleManager
{
	public static event Action serviceReadyEvent;
}
