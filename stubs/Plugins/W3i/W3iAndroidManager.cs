// Stand-in for the W3i Android plugin's event manager: the events exist; only a test's RaiseRedeem call fires the redeem event.
using System;
using System.Collections.Generic;

public static class W3iAndroidManager
{
	public static event Action<List<W3iBalance>> onRedeemEvent;
	public static event Action<string> dialogShownEvent;

	public static void RaiseRedeem( List<W3iBalance> balances )
	{
		if ( onRedeemEvent != null )
			onRedeemEvent( balances );
	}
}
