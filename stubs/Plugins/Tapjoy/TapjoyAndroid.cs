// Stand-in for the Tapjoy offer-wall SDK's calls: logged; no offer wall shows and no points are given or spent.
public static class TapjoyAndroid
{
	public static void init( string appId, string secretKey )
	{
		UnityEngine.Debug.Log( "TapjoyAndroid.init " + appId );
	}

	// No answer: the game's own logic only acts on a points update above zero.
	public static void getTapPoints( )
	{
		UnityEngine.Debug.Log( "TapjoyAndroid.getTapPoints" );
	}

	public static void showOffers( )
	{
		UnityEngine.Debug.Log( "TapjoyAndroid.showOffers" );
	}

	public static void spendTapPoints( int points )
	{
		UnityEngine.Debug.Log( "TapjoyAndroid.spendTapPoints " + points );
	}
}
