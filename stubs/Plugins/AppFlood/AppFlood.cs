// Stand-in for the AppFlood ad plugin: calls are logged; no ad shows.
public static class AppFlood
{
	public enum CrossPromotionConfig
	{
		PANEL_LANDSCAPE
	}

	public static void init( CrossPromotionConfig config, string appKey, string secretKey )
	{
		UnityEngine.Debug.Log( "AppFlood: init " + config );
	}

	public static void showFullScreenAd()
	{
		UnityEngine.Debug.Log( "AppFlood: showFullScreenAd" );
	}
}
