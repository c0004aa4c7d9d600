// Stand-in for the W3i plugin's cross-platform event manager: the events exist for the game to unsubscribe from; nothing fires them.
using System;
using System.Collections.Generic;

#pragma warning disable 0067	// the game only ever removes handlers from these, so nothing raises them
public static class W3iManager
{
	public static event Action offerWallDidInitializeEvent;
	public static event Action offerWallDidFailToInitializeEvent;
	public static event Action interstitialDidDismissEvent;
	public static event Action interstitialDidFailEvent;
	public static event Action<List<object>> offerWallDidRedeemGameBalancesEvent;
	public static event Action<string> offerWallDidFailToRedeemGameBalancesEvent;
}
#pragma warning restore 0067
