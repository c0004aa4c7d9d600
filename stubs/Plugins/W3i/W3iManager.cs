// Stand-in for the W3i plugin's cross-platform event manager: the events exist; only a test's Raise call fires them.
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

	public static void RaiseOfferWallDidInitialize()
	{
		if ( offerWallDidInitializeEvent != null )
			offerWallDidInitializeEvent();
	}

	public static void RaiseOfferWallDidFailToInitialize()
	{
		if ( offerWallDidFailToInitializeEvent != null )
			offerWallDidFailToInitializeEvent();
	}

	public static void RaiseInterstitialDidDismiss()
	{
		if ( interstitialDidDismissEvent != null )
			interstitialDidDismissEvent();
	}

	public static void RaiseInterstitialDidFail()
	{
		if ( interstitialDidFailEvent != null )
			interstitialDidFailEvent();
	}

	// Each balance is a Dictionary<string, object> with its "Amount" as a double, as the SDK's JSON gives it.
	public static void RaiseOfferWallDidRedeemGameBalances( List<object> balances )
	{
		if ( offerWallDidRedeemGameBalancesEvent != null )
			offerWallDidRedeemGameBalancesEvent( balances );
	}

	public static void RaiseOfferWallDidFailToRedeemGameBalances( string error )
	{
		if ( offerWallDidFailToRedeemGameBalancesEvent != null )
			offerWallDidFailToRedeemGameBalancesEvent( error );
	}
}
