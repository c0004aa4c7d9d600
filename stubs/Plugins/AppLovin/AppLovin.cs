// Stand-in for the AppLovin ad plugin: calls are logged; no banner or interstitial shows.
public static class AppLovin
{
	public static void SetSdkKey( string key )
	{
		UnityEngine.Debug.Log( "AppLovin: SetSdkKey " + key );
	}

	public static void SetAdPosition( int x, int y )
	{
		UnityEngine.Debug.Log( "AppLovin: SetAdPosition " + x + " " + y );
	}

	public static void SetAdWidth( int width )
	{
		UnityEngine.Debug.Log( "AppLovin: SetAdWidth " + width );
	}

	public static void ShowAd()
	{
		UnityEngine.Debug.Log( "AppLovin: ShowAd" );
	}

	public static void HideAd()
	{
		UnityEngine.Debug.Log( "AppLovin: HideAd" );
	}

	public static void ShowInterstitial()
	{
		UnityEngine.Debug.Log( "AppLovin: ShowInterstitial" );
	}
}
