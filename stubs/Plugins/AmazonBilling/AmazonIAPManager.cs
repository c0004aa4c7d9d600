// Stand-in for the Amazon in-app purchasing plugin's event manager: the plugin's events, raised one frame after a call.
using System;
using System.Collections.Generic;
using UnityEngine;

// The game adds this component; the plugin's answers come on the next frame through PluginAnswer.
// The Raise methods are for tests: only a test's own call raises a success.
public class AmazonIAPManager : MonoBehaviour
{
	public static event Action itemDataRequestFailedEvent;
	public static event Action<List<string>, List<AmazonItem>> itemDataRequestFinishedEvent;	// unavailable skus, items
	public static event Action<string> purchaseFailedEvent;
	public static event Action<AmazonReceipt> purchaseSuccessfulEvent;
	public static event Action purchaseUpdatesRequestFailedEvent;
	public static event Action<List<string>, List<AmazonReceipt>> purchaseUpdatesRequestSuccessfulEvent;	// revoked skus, receipts
	public static event Action<bool> onSdkAvailableEvent;	// isTestMode
	public static event Action<string> onGetUserIdResponseEvent;

	static AmazonIAPManager ms_instance;

	// As on a device, the service reports itself available (not in test mode) once its manager is up.
	void Awake( )
	{
		if( ms_instance == null )
		{
			ms_instance = this;
			PluginAnswer.Later( () => RaiseSdkAvailable( false ) );
		}
	}

	public static void RaiseItemDataRequestFinished( List<string> unavailableSkus, List<AmazonItem> availableItems )
	{
		if( itemDataRequestFinishedEvent != null )
			itemDataRequestFinishedEvent( unavailableSkus, availableItems );
	}

	public static void RaisePurchaseFailed( string reason )
	{
		if( purchaseFailedEvent != null )
			purchaseFailedEvent( reason );
	}

	public static void RaisePurchaseSuccessful( AmazonReceipt receipt )
	{
		if( purchaseSuccessfulEvent != null )
			purchaseSuccessfulEvent( receipt );
	}

	public static void RaisePurchaseUpdatesRequestSuccessful( List<string> revokedSkus, List<AmazonReceipt> receipts )
	{
		if( purchaseUpdatesRequestSuccessfulEvent != null )
			purchaseUpdatesRequestSuccessfulEvent( revokedSkus, receipts );
	}

	static void RaiseSdkAvailable( bool isTestMode )
	{
		if( onSdkAvailableEvent != null )
			onSdkAvailableEvent( isTestMode );
	}
}
