// Stand-in for the Google Play billing plugin's event manager: the plugin's events, raised one frame after a call.
using System;
using System.Collections.Generic;
using UnityEngine;

// The plugin's answers come on the next frame through PluginAnswer.
// The Raise methods are for tests: only a test's own call raises a success.
public class GoogleIABManager : MonoBehaviour
{
	public static event Action billingSupportedEvent;
	public static event Action<string> billingNotSupportedEvent;
	public static event Action<List<GooglePurchase>, List<GoogleSkuInfo>> queryInventorySucceededEvent;
	public static event Action<string> queryInventoryFailedEvent;
	public static event Action<string, string> purchaseCompleteAwaitingVerificationEvent;	// signedData, signature
	public static event Action<GooglePurchase> purchaseSucceededEvent;
	public static event Action<string> purchaseFailedEvent;
	public static event Action<GooglePurchase> consumePurchaseSucceededEvent;
	public static event Action<string> consumePurchaseFailedEvent;

	public static void RaiseBillingSupported( )
	{
		if( billingSupportedEvent != null )
			billingSupportedEvent( );
	}

	public static void RaiseQueryInventorySucceeded( List<GooglePurchase> purchases, List<GoogleSkuInfo> skus )
	{
		if( queryInventorySucceededEvent != null )
			queryInventorySucceededEvent( purchases, skus );
	}

	public static void RaisePurchaseCompleteAwaitingVerification( string signedData, string signature )
	{
		if( purchaseCompleteAwaitingVerificationEvent != null )
			purchaseCompleteAwaitingVerificationEvent( signedData, signature );
	}

	public static void RaisePurchaseSucceeded( GooglePurchase purchase )
	{
		if( purchaseSucceededEvent != null )
			purchaseSucceededEvent( purchase );
	}

	public static void RaisePurchaseFailed( string error )
	{
		if( purchaseFailedEvent != null )
			purchaseFailedEvent( error );
	}

	public static void RaiseConsumePurchaseFailed( string error )
	{
		if( consumePurchaseFailedEvent != null )
			consumePurchaseFailedEvent( error );
	}
}
