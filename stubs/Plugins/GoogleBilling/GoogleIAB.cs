// Stand-in for the Google Play billing plugin's calls: answers unpaid; no purchase succeeds, nothing is owned.
using System.Collections.Generic;

// Each answer comes on the next frame through GoogleIABManager, as the plugin's reply from the device would.
public static class GoogleIAB
{
	public static void init( string publicKey )
	{
		UnityEngine.Debug.Log( "GoogleIAB.init" );
		PluginAnswer.Later( () => GoogleIABManager.RaiseBillingSupported( ) );
	}

	// Finds no purchases; the SKU details (titles, prices) are the store's, which is not here.
	public static void queryInventory( string[] skus )
	{
		UnityEngine.Debug.Log( "GoogleIAB.queryInventory " + ( skus != null ? string.Join( ", ", skus ) : "(none)" ) );
		PluginAnswer.Later( () => GoogleIABManager.RaiseQueryInventorySucceeded( new List<GooglePurchase>( ), new List<GoogleSkuInfo>( ) ) );
	}

	public static void purchaseProduct( string sku, string developerPayload )
	{
		UnityEngine.Debug.Log( "GoogleIAB.purchaseProduct " + sku + ": unpaid, fails" );
		PluginAnswer.Later( () => GoogleIABManager.RaisePurchaseFailed( "Billing Unavailable" ) );
	}

	public static void consumeProduct( string sku )
	{
		UnityEngine.Debug.Log( "GoogleIAB.consumeProduct " + sku + ": not owned" );
		PluginAnswer.Later( () => GoogleIABManager.RaiseConsumePurchaseFailed( "Item not owned: " + sku ) );
	}

	public static void unbindService( )
	{
		UnityEngine.Debug.Log( "GoogleIAB.unbindService" );
	}
}
