// Stand-in for the W3i Android offer-wall plugin: calls are logged; no offer shows and no currency is redeemed.
public static class W3iAndroid
{
	public static void init( int appId, string userId, string appName, string packageName, bool debug )
	{
		UnityEngine.Debug.Log( "W3i: init " + appName + " " + packageName );
	}

	public static void showFeaturedOffer()
	{
		UnityEngine.Debug.Log( "W3i: showFeaturedOffer" );
	}

	public static void showOfferWall()
	{
		UnityEngine.Debug.Log( "W3i: showOfferWall" );
	}

	// The balances would come back through W3iAndroidManager.onRedeemEvent; none do here.
	public static void redeemCurrency()
	{
		UnityEngine.Debug.Log( "W3i: redeemCurrency" );
	}

	public static void actionTaken( int actionId )
	{
		UnityEngine.Debug.Log( "W3i: actionTaken " + actionId );
	}
}
