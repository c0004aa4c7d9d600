// Stand-in for the W3i plugin's cross-platform event manager (the other platform's SDK): the events exist, and nothing fires them.
using System;
using System.Collections.Generic;

public static class W3iManager
{
	public static event Action offerWallDidInitializeEvent;
	public static event Action offerWallDidFailToInitializeEvent;
	public static event Action interstitialDidDismissEvent;
	public static event Action interstitialDidFailEvent;
	public static event Action<List<object>> offerWallDidRedeemGameBalancesEvent;
	public static event Action<string> offerWallDidFailToRedeemGameBalancesEvent;
}
