// Stand-in for the Amazon in-app purchasing plugin's calls: answers unpaid; no item is on sale, no purchase succeeds.
using System.Collections.Generic;

// Each answer comes on the next frame through AmazonIAPManager, as the plugin's reply from the device would.
public static class AmazonIAP
{
	// Every sku comes back unavailable, with no item data.
	public static void initiateItemDataRequest( string[] skus )
	{
		UnityEngine.Debug.Log( "AmazonIAP.initiateItemDataRequest " + ( skus != null ? string.Join( ", ", skus ) : "(none)" ) );
		List<string> unavailable = new List<string>( skus ?? new string[0] );
		PluginAnswer.Later( () => AmazonIAPManager.RaiseItemDataRequestFinished( unavailable, new List<AmazonItem>( ) ) );
	}

	// Nothing was bought here: the updates come back with no receipts and nothing revoked.
	public static void initiatePurchaseUpdatesRequest( )
	{
		UnityEngine.Debug.Log( "AmazonIAP.initiatePurchaseUpdatesRequest: nothing owned" );
		PluginAnswer.Later( () => AmazonIAPManager.RaisePurchaseUpdatesRequestSuccessful( new List<string>( ), new List<AmazonReceipt>( ) ) );
	}

	public static void initiatePurchaseRequest( string sku )
	{
		UnityEngine.Debug.Log( "AmazonIAP.initiatePurchaseRequest " + sku + ": unpaid, fails" );
		PluginAnswer.Later( () => AmazonIAPManager.RaisePurchaseFailed( "FAILED" ) );
	}
}
