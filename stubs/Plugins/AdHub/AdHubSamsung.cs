// Stand-in for the Samsung AdHub plugin: calls are logged; no ad shows.
public static class AdHubSamsung
{
	public static void initAdHub( string bannerId, string interstitialId, int x, int y, bool test )
	{
		UnityEngine.Debug.Log( "AdHub: initAdHub " + bannerId + " " + interstitialId );
	}

	public static void showBannerAd( bool show )
	{
		UnityEngine.Debug.Log( "AdHub: showBannerAd " + show );
	}

	public static void showInterstitialAd( bool show )
	{
		UnityEngine.Debug.Log( "AdHub: showInterstitialAd " + show );
	}
}
